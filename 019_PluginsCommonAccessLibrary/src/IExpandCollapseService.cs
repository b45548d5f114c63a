namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий сервис отображения дерева диалога
    /// </summary>
    public interface IExpandCollapseService
    {
        #region Public Methods
        /// <summary>
        /// Развернуть все узлы
        /// </summary>
        void ExpandAllNodes();

        /// <summary>
        /// Свернуть все узлы
        /// </summary>
        void CollapseAllNodes();
        #endregion
    }
}
