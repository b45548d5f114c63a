using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Mvvm;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий модель бизнес-логики дерева параметров диалога
    /// </summary>
    public interface ITreeViewModel
    {
        #region Public Properties
        /// <summary>
        /// Команды панели управления
        /// </summary>
        IEnumerable<ICommand> ToolBarCommands { get; }

        /// <summary>
        /// Фильтрация узлов
        /// </summary>
        System.Predicate<ITreeNode> Filter { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Заполнение дерева просмотра
        /// </summary>
        /// <param name="trees">Множество узлов <see cref="ITreeNodeParameter"/></param>
        /// <param name="areAttributesVisible">Флаг отображения аттрибутов</param>
        void ShowRootTreeNodes(IEnumerable<ITreeNode> trees, bool areAttributesVisible = true);

        /// <summary>
        /// Получение контейнера сервисов модели дерева
        /// </summary>
        /// <returns><see cref="IServiceContainer"/></returns>
        IServiceContainer GetServiceContainer();
        #endregion
    }
}
