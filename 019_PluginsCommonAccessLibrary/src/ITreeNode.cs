using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий узел дерева
    /// </summary>
    public interface ITreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        object Guid { get; }

        /// <summary>
        /// Название
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Подгруппы и узлы
        /// </summary>
        List<ITreeNode> Children { get; }

        /// <summary>
        /// Управление
        /// </summary>
        ObservableCollection<IContextCommand> ContextCommand { get; }

        /// <summary>
        /// Шаблон отображения
        /// </summary>
        string DataTemplate { get; }

        /// <summary>
        /// Доступность к редактированию
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Доступность к отображению
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Сравнение типов <see cref="ITreeNode"/>
        /// </summary>
        /// <param name="node">Объект типа <see cref="ITreeNode"/></param>
        /// <returns><see cref="bool"/></returns>
        bool CompareType(ITreeNode node);

        /// <summary>
        /// Статус
        /// </summary>
        Statuses Status { get; }
    }

    /// <summary>
    /// Интерфейс, описывающий измененное состояние узла дерева
    /// </summary>
    public interface ITreeNodeAttribute : ITreeNode,
                                          INotifyPropertyChanged,
                                          IDataErrorInfo
    {
        /// <summary>
        /// Значение типа <see cref="ITypableValue"/>
        /// </summary>
        ITypableValue Value { get; set; }
    }

    /// <summary>
    /// Интерфейс, описывающий параметр
    /// </summary>
    public interface ITreeNodeParameter : ITreeNode,
                                          INotifyPropertyChanged,
                                          IDataErrorInfo
    {
        /// <summary>
        /// Значение типа <see cref="ITypableValue"/>
        /// </summary>
        ITypableValue Value { get; set; }
    }
}
