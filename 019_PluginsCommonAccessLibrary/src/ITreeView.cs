namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий дерево параметров диалога
    /// </summary>
    public  interface ITreeView
    {
        /// <summary>
        /// Модель управления
        /// </summary>
        ITreeViewModel ViewModel { get; }
    }
}
