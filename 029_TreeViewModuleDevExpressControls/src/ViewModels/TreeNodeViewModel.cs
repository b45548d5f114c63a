/*
 * Backs one grid row with the nodes that the merger matched across trees. Enabled, visible and
 * status are computed from those nodes each time they are read. The row forwards every property
 * change of a node under the same name, so bindings to Value or Status refresh. The filter is
 * pushed in by TreeViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// One grid row: the nodes standing at the same place in each shown tree. Id and ParentId
    /// build the tree of the rows.
    /// </summary>
    public class TreeNodeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Null means no filter, so only the nodes' own visibility counts.
        /// </summary>
        private Predicate<ITreeNode> _filter;

        /// <summary>
        /// Used for catalogue rows; subclasses use the protected constructor with their own node
        /// types.
        /// </summary>
        public TreeNodeViewModel(int id, int parentId, object guid, string name, string dataTemplate,
            IEnumerable<ITreeNodeCatalog> nodes, TreeNodeViewModel parent, IEnumerable<ContextMenuViewModel> menu)
            : this(id, parentId, guid, name, dataTemplate, nodes.Cast<ITreeNode>(), parent, menu)
        {
        }

        protected TreeNodeViewModel(int id, int parentId, object guid, string name, string dataTemplate,
            IEnumerable<ITreeNode> nodes, TreeNodeViewModel parent, IEnumerable<ContextMenuViewModel> menu)
        {
            Id = id;
            ParentId = parentId;
            Guid = guid;
            Name = name;
            DataTemplate = dataTemplate;
            Parent = parent;
            // Trees that lack a node at this place leave a null, which is dropped here, so Nodes
            // can be shorter than the number of trees.
            Nodes = nodes.Where(node => node != null).ToList();
            // A null menu gives an empty one.
            ContextMenu = new ObservableCollection<ContextMenuViewModel>(menu ?? Enumerable.Empty<ContextMenuViewModel>());

            foreach (var node in Nodes)
            {
                // The subscription is never removed, so the nodes keep a reference to this row.
                node.PropertyChanged += OnNodePropertyChanged;
            }
        }

        public int Id { get; }
        public int ParentId { get; }
        public object Guid { get; }
        public string Name { get; }
        public string DataTemplate { get; }
        public TreeNodeViewModel Parent { get; }

        /// <summary>
        /// The source nodes, one per tree.
        /// </summary>
        public IReadOnlyList<ITreeNode> Nodes { get; }

        public ObservableCollection<ContextMenuViewModel> ContextMenu { get; }

        /// <summary>
        /// A row with no nodes counts as enabled.
        /// </summary>
        public bool IsEnabled => Nodes.All(node => node.IsEnabled);

        /// <summary>
        /// Read by the grid's filter "IsVisible = True".
        /// </summary>
        public virtual bool IsVisible => Nodes.All(node => node.IsVisible) && (_filter == null || Nodes.Any(node => _filter(node)));

        /// <summary>
        /// The worst status of the source nodes.
        /// </summary>
        public Statuses Status => Nodes.Select(node => node.Status).DefaultIfEmpty(Statuses.Unknown).Max();

        internal Predicate<ITreeNode> Filter
        {
            set
            {
                // Write-only; the grid learns of the change through IsVisible.
                _filter = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString() => Name;
    }
}
