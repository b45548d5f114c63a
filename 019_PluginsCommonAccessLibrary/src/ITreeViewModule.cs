namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий метод создания модуля дерева параметров
    /// </summary>
    public interface ITreeViewModule
    {
        /// <summary>
        /// Метод создания модуля дерева параметров
        /// </summary>
        /// <returns>Представление модуля <see cref="ITreeView"/></returns>
        ITreeView CreateView();
    }
}
