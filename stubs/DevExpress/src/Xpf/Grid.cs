// Stand-in for DevExpress.Xpf.Grid: grid and tree-list controls holding their items, columns and
// nodes, with the events and members the views and code use; they draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid.Native;

namespace DevExpress.Xpf.Grid
{
    public struct GridColumnWidth
    {
        public GridColumnWidth(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static implicit operator GridColumnWidth(double value) => new GridColumnWidth(value);
    }

    public class ColumnBase : FrameworkContentElement
    {
        public string FieldName { get; set; }
        public object HeaderCaption { get; set; }
        public GridColumnWidth Width { get; set; }
        public double MinWidth { get; set; }
        public bool ReadOnly { get; set; }
        public DataTemplateSelector CellTemplateSelector { get; set; }
    }

    public class GridColumn : ColumnBase { }

    public class RowData
    {
        public RowData(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    public class EditGridCellData
    {
        public EditGridCellData(ColumnBase column, RowData rowData)
        {
            Column = column;
            RowData = rowData;
        }

        public ColumnBase Column { get; }
        public RowData RowData { get; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class ItemsSourceChangedEventArgs : RoutedEventArgs
    {
        public ItemsSourceChangedEventArgs(RoutedEvent routedEvent, object oldItemsSource, object newItemsSource) : base(routedEvent)
        {
            OldItemsSource = oldItemsSource;
            NewItemsSource = newItemsSource;
        }

        public object OldItemsSource { get; }
        public object NewItemsSource { get; }
    }

    public class ShowingEditorEventArgs : CancelEventArgs
    {
        public ShowingEditorEventArgs(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }

    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRowIndex, bool visible)
        {
            ListSourceRowIndex = listSourceRowIndex;
            Visible = visible;
        }

        public int ListSourceRowIndex { get; }
        public bool Visible { get; set; }
        public bool Handled { get; set; }
    }

    public class CellMergeEventArgs : EventArgs
    {
        public CellMergeEventArgs(ColumnBase column, object cellValue1, object cellValue2)
        {
            Column = column;
            CellValue1 = cellValue1;
            CellValue2 = cellValue2;
        }

        public ColumnBase Column { get; }
        public object CellValue1 { get; }
        public object CellValue2 { get; }
        public bool Merge { get; set; }
        public bool Handled { get; set; }
    }

    public abstract class DataControlBase : Control
    {
        public static bool AllowInfiniteGridSize { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataControlBase), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly RoutedEvent ItemsSourceChangedEvent =
            EventManager.RegisterRoutedEvent("ItemsSourceChanged", RoutingStrategy.Direct, typeof(ItemsSourceChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent FilterChangedEvent =
            EventManager.RegisterRoutedEvent("FilterChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataControlBase));

        private CriteriaOperator _filterCriteria;

        protected DataControlBase()
        {
            DataController = new BaseGridController();
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public ObservableCollection<ColumnBase> Columns { get; } = new ObservableCollection<ColumnBase>();

        public object DataController { get; }

        public CriteriaOperator FilterCriteria
        {
            get => _filterCriteria;
            set
            {
                _filterCriteria = value;
                RaiseEvent(new RoutedEventArgs(FilterChangedEvent, this));
            }
        }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged
        {
            add => AddHandler(ItemsSourceChangedEvent, value);
            remove => RemoveHandler(ItemsSourceChangedEvent, value);
        }

        public event RoutedEventHandler FilterChanged
        {
            add => AddHandler(FilterChangedEvent, value);
            remove => RemoveHandler(FilterChangedEvent, value);
        }

        public object GetRowByListIndex(int listSourceRowIndex)
        {
            var rows = (ItemsSource as IEnumerable)?.Cast<object>().ToList();
            return rows != null && listSourceRowIndex >= 0 && listSourceRowIndex < rows.Count ? rows[listSourceRowIndex] : null;
        }

        public void RefreshData() => RequestSynchronizationCore();

        public void UnselectAll() => SelectedItems.Clear();

        public IList SelectedItems { get; } = new ObservableCollection<object>();

        protected virtual void RequestSynchronizationCore() { }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            control.RequestSynchronizationCore();
            control.RaiseEvent(new ItemsSourceChangedEventArgs(ItemsSourceChangedEvent, e.OldValue, e.NewValue));
        }
    }

    public class GridControl : DataControlBase
    {
        public GridControl() { }

        public GridControl(IDataControlOriginationElement dataControlOriginationElement) { }

        public GridViewBase View { get; set; }

        /// <summary>Groups the rows by the column with this field name.</summary>
        public void GroupBy(string fieldName)
        {
            var column = Columns.FirstOrDefault(c => c.FieldName == fieldName)
                         ?? throw new ArgumentException($"No column for the field {fieldName}.", nameof(fieldName));
            GroupedColumns.Remove(column);
            GroupedColumns.Add(column);
        }

        public IList<ColumnBase> GroupedColumns { get; } = new List<ColumnBase>();

        public IEnumerable ColumnsSource { get; set; }

        public DataTemplate ColumnGeneratorTemplate { get; set; }

        public DataTemplateSelector ColumnGeneratorTemplateSelector { get; set; }

        public event EventHandler<RowFilterEventArgs> CustomRowFilter;

        protected void OnCustomRowFilter(RowFilterEventArgs e) => CustomRowFilter?.Invoke(this, e);
    }

    public class TreeListControl : DataControlBase
    {
        public TreeListView View { get; set; }
    }

    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty VisibleColumnsProperty =
            DependencyProperty.Register("VisibleColumns", typeof(IList<ColumnBase>), typeof(DataViewBase), new PropertyMetadata(null));

        protected DataViewBase()
        {
            VisibleColumns = new ObservableCollection<ColumnBase>();
        }

        public IList<ColumnBase> VisibleColumns
        {
            get => (IList<ColumnBase>)GetValue(VisibleColumnsProperty);
            protected set => SetValue(VisibleColumnsProperty, value);
        }

        public string SearchString { get; set; }

        public int FocusedRowHandle { get; set; }

        public event EventHandler<ShowingEditorEventArgs> ShowingEditor;

        protected void OnShowingEditor(ShowingEditorEventArgs e) => ShowingEditor?.Invoke(this, e);
    }

    public abstract class GridViewBase : DataViewBase { }

    public class TableView : GridViewBase
    {
        /// <summary>Gives every visible column the same share of the view's width.</summary>
        public void BestFitColumns()
        {
            if (VisibleColumns.Count == 0 || double.IsNaN(ActualWidth)) return;
            foreach (var column in VisibleColumns)
                column.Width = Math.Max(column.MinWidth, ActualWidth / VisibleColumns.Count);
        }
    }

    public class TreeListNode
    {
        public TreeListNode(object content)
        {
            Content = content;
        }

        public object Content { get; }
        public bool IsExpanded { get; set; }
        public bool IsFiltered { get; set; }
        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();
    }

    public class TreeListNodeCollection : Collection<TreeListNode> { }

    /// <summary>Walks the nodes depth first; with visibleOnly, the children of collapsed nodes are skipped.</summary>
    public class TreeListNodeIterator : IEnumerator<TreeListNode>
    {
        private readonly TreeListNodeCollection _nodes;
        private readonly bool _visibleOnly;
        private Stack<IEnumerator<TreeListNode>> _stack;

        public TreeListNodeIterator(TreeListNodeCollection nodes, bool visibleOnly)
        {
            _nodes = nodes;
            _visibleOnly = visibleOnly;
            Reset();
        }

        public TreeListNode Current { get; private set; }

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (Current != null && (!_visibleOnly || Current.IsExpanded))
                _stack.Push(Current.Nodes.GetEnumerator());
            while (_stack.Count > 0)
            {
                if (_stack.Peek().MoveNext())
                {
                    Current = _stack.Peek().Current;
                    return true;
                }
                _stack.Pop();
            }
            Current = null;
            return false;
        }

        public void Reset()
        {
            _stack = new Stack<IEnumerator<TreeListNode>>();
            _stack.Push(_nodes.GetEnumerator());
            Current = null;
        }

        public void Dispose() { }
    }

    public class TreeListView : DataViewBase
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }

        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();

        public void ExpandAllNodes() => SetExpanded(Nodes, true);

        public void CollapseAllNodes() => SetExpanded(Nodes, false);

        private static void SetExpanded(TreeListNodeCollection nodes, bool expanded)
        {
            foreach (var node in nodes)
            {
                node.IsExpanded = expanded;
                SetExpanded(node.Nodes, expanded);
            }
        }
    }
}

namespace DevExpress.Xpf.Grid.Native
{
    public interface IDataControlOriginationElement { }
}

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEdit : DevExpress.Xpf.Editors.PopupBaseEdit
    {
        private readonly GridControl _grid = new GridControl();

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(LookUpEdit), new PropertyMetadata(null));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMember { get; set; }

        public GridControl GetGridControl() => _grid;
    }
}

namespace DevExpress.Data
{
    public class BaseGridController
    {
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>A filter expression kept as its text.</summary>
    public class CriteriaOperator
    {
        private readonly string _text;

        private CriteriaOperator(string text)
        {
            _text = text;
        }

        public static CriteriaOperator Parse(string criteria) => string.IsNullOrWhiteSpace(criteria) ? null : new CriteriaOperator(criteria);

        public override string ToString() => _text;
    }
}
