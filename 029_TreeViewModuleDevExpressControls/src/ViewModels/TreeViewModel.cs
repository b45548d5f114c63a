/*
 * Drives the tree grid. ShowRootTreeNodes merges the given trees into groups, and the factory
 * turns them into flat rows that get the current filter. The new rows replace Nodes as a whole,
 * and then AttributeNames is raised so the view rebuilds its columns. The four commands all go
 * through Send, which turns the selected rows into Messenger messages of node guids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.Messages;
using TreeViewModule.DevExpressControls.TreeStructures;

namespace TreeViewModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// The tree grid's model: merges the shown trees into rows and sends the copy, paste, read and
    /// write key gestures on the selected rows to the host as messages carrying the nodes' guids.
    /// </summary>
    public class TreeViewModel : ITreeViewModel, ISupportServices, INotifyPropertyChanged
    {
        private readonly ITreeMerger _merger;
        private readonly TreeViewModelFactory _factory;
        private readonly IServiceContainer _serviceContainer;
        /// <summary>
        /// Replaced as a whole rather than edited in place.
        /// </summary>
        private ObservableCollection<TreeNodeViewModel> _nodes = new ObservableCollection<TreeNodeViewModel>();
        /// <summary>
        /// Kept so that rows built later by ShowRootTreeNodes get the same filter.
        /// </summary>
        private Predicate<ITreeNode> _filter;
        private bool _areAttributesVisible;
        private TreeNodeViewModel _focusedRow;

        public TreeViewModel(ITreeMerger merger, TreeViewModelFactory factory)
        {
            _merger = merger;
            _factory = factory;
            // The container is given this view model as its owner.
            _serviceContainer = new ServiceContainer(this);
            // Each command is given the selected rows and differs from the others only in the pair
            // of messages it sends.
            CopyCommand = new DelegateCommand<IEnumerable>(rows => Send(rows, guids => new CopyTreeNodeParametersMessage(guids), guids => new CopyTreeNodeCatalogsMessage(guids)));
            PasteCommand = new DelegateCommand<IEnumerable>(rows => Send(rows, guids => new PasteTreeNodeParametersMessage(guids), guids => new PasteTreeNodeCatalogsMessage(guids)));
            ReadCommand = new DelegateCommand<IEnumerable>(rows => Send(rows, guids => new ReadTreeNodeParametersMessage(guids), guids => new ReadTreeNodeCatalogsMessage(guids)));
            WriteCommand = new DelegateCommand<IEnumerable>(rows => Send(rows, guids => new WriteTreeNodeParametersMessage(guids), guids => new WriteTreeNodeCatalogsMessage(guids)));
        }

        /// <summary>
        /// The rows, flat; Id and ParentId make the tree.
        /// </summary>
        public ObservableCollection<TreeNodeViewModel> Nodes
        {
            get => _nodes;
            private set
            {
                // Replacing the whole collection raises a single change for Nodes rather than one
                // per row.
                _nodes = value;
                OnPropertyChanged(nameof(Nodes));
            }
        }

        /// <summary>
        /// The row under the cursor, whose context menu the grid shows.
        /// </summary>
        public TreeNodeViewModel FocusedRow
        {
            get => _focusedRow;
            set
            {
                _focusedRow = value;
                OnPropertyChanged(nameof(FocusedRow));
            }
        }

        public bool AreAttributesVisible
        {
            get => _areAttributesVisible;
            // Set only by ShowRootTreeNodes, together with the rows it applies to.
            private set
            {
                _areAttributesVisible = value;
                OnPropertyChanged(nameof(AreAttributesVisible));
            }
        }

        /// <summary>
        /// Names of the attribute columns: the attributes of the parameter rows.
        /// </summary>
        public IEnumerable<string> AttributeNames => Nodes.OfType<TreeNodeParameterViewModel>()
                                                          .SelectMany(row => row.Attributes.Keys)
                                                          .Distinct()
                                                          .ToList();

        public DelegateCommand<IEnumerable> CopyCommand { get; }
        public DelegateCommand<IEnumerable> PasteCommand { get; }
        public DelegateCommand<IEnumerable> ReadCommand { get; }
        public DelegateCommand<IEnumerable> WriteCommand { get; }

        /// <summary>
        /// A new array on each read, in the order Read, Write, Copy, Paste.
        /// </summary>
        public IEnumerable<ICommand> ToolBarCommands => new ICommand[] { ReadCommand, WriteCommand, CopyCommand, PasteCommand };

        public Predicate<ITreeNode> Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                // Rows already shown get the filter now; rows built later get it in
                // ShowRootTreeNodes.
                foreach (var row in Nodes)
                {
                    row.Filter = value;
                }
            }
        }

        public IServiceContainer ServiceContainer => _serviceContainer;

        public void ShowRootTreeNodes(IEnumerable<ITreeNode> trees, bool areAttributesVisible = true)
        {
            var rows = _factory.CreateTreeViewModel(_merger.Merge(trees), areAttributesVisible);
            foreach (var row in rows)
            {
                // The filter is applied before the rows are published, so the grid never sees them
                // unfiltered.
                row.Filter = _filter;
            }
            // Set before Nodes, so the new rows and the flag arrive together.
            AreAttributesVisible = areAttributesVisible;
            Nodes = rows;
            // Raised after Nodes so the view builds its columns from the new rows.
            OnPropertyChanged(nameof(AttributeNames));
        }

        public IServiceContainer GetServiceContainer() => _serviceContainer;

        /// <summary>
        /// Parameter rows go in the parameters message, catalogue rows in the catalogues message;
        /// attribute rows are left out.
        /// </summary>
        private static void Send<TParameters, TCatalogs>(IEnumerable rows, Func<List<object>, TParameters> parametersMessage, Func<List<object>, TCatalogs> catalogsMessage)
        {
            // A null selection becomes empty, and nothing is sent.
            var selected = rows?.OfType<TreeNodeViewModel>().ToList() ?? new List<TreeNodeViewModel>();
            // Each row adds one guid per source node: a parameter row merged from two trees adds
            // two.
            var parameters = selected.OfType<TreeNodeParameterViewModel>().SelectMany(row => row.Nodes.Select(node => node.Guid)).ToList();
            // Attribute rows are excluded by name; every other row that is not a parameter row
            // counts as a catalogue.
            var catalogs = selected.Where(row => !(row is TreeNodeParameterViewModel) && !(row is TreeNodeAttributeViewModel))
                                   .SelectMany(row => row.Nodes.Select(node => node.Guid))
                                   .ToList();
            // An empty list sends no message; if both lists are filled, the parameters message
            // goes first.
            if (parameters.Any())
            {
                Messenger.Default.Send(parametersMessage(parameters));
            }
            if (catalogs.Any())
            {
                Messenger.Default.Send(catalogsMessage(catalogs));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
