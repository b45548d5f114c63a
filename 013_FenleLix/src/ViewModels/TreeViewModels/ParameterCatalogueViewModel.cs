using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Factories;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels.TreeViewModels
{
    /// <summary>
    /// Folder node whose status is rolled up from its children: any Error wins over any Changed,
    /// otherwise Normal.
    /// </summary>
    public class ParameterCatalogueViewModel : BaseTreeNodeViewModel, ITreeNodeCatalog
    {

        #region protected

        private bool _isNodeExpanded;
        private readonly AccessRights _accsessRights;
        private Statuses _status;

        public ParameterCatalogueViewModel(ParameterCatalogue catalogue, ITypableValueFactory factory, IEnumerable<ITreeNode> children = null)
        {
            // With a null catalogue the node is left with null Children, so Status, IsVisible and
            // the child queries will throw on such an instance.
            if (catalogue == null)
                return;

            Guid = catalogue.Id;
            _accsessRights = catalogue.AccessRights;

            Name = catalogue.Name;

            Children = new List<ITreeNode>();
            if (children != null)
            {
                Children.AddRange(children);
            }

            // Every child must derive from BaseTreeNodeViewModel; the cast throws for any other
            // ITreeNode. Handlers are never detached, so children keep this node alive.
            foreach (var child in Children)
            {
                ((BaseTreeNodeViewModel)child).ValueChanged += ChildVmOnValueChanged;
                ((BaseTreeNodeViewModel)child).PropertyChanged += ParameterVmOnPropertyChanged;
            }
        }

        #endregion


        #region public properties

        public object Guid { get; private set; }

        public string Name { get; private set; }

        internal bool IsChanged { get; private set; }

        internal bool IsNodeExpanded
        {
            get
            {
                return _isNodeExpanded;
            }
            set
            {
                if (_isNodeExpanded == value)
                {
                    return;
                }
                _isNodeExpanded = value;
                OnPropertyChanged(() => IsNodeExpanded);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Recomputes the rolled-up status and then forwards ValueChanged, so a value edit deep in
        /// the tree bubbles up through each folder in turn.
        /// </summary>
        private void ChildVmOnValueChanged(object sender, EventArgs eventArgs)
        {
            if (Children.Any(cat => cat.Status == Statuses.Error))
            {
                Status = Statuses.Error;
            }
            else if (Children.Any(cat => cat.Status == Statuses.Changed))
            {
                Status = Statuses.Changed;
            }
            else
            {
                Status = Statuses.Normal;
            }

            OnPropertyChanged(() => IsChanged);

            OnValueChanged();
        }

        /// <summary>
        /// Only Status changes are rolled up here; other child property changes are ignored and not
        /// forwarded.
        /// </summary>
        private void ParameterVmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "Status")
            {
                return;
            }

            if (Children.Any(cat => cat.Status == Statuses.Error))
            {
                Status = Statuses.Error;
            }
            else if (Children.Any(cat => cat.Status == Statuses.Changed))
            {
                Status = Statuses.Changed;
            }
            else
            {
                Status = Statuses.Normal;
            }
        }

        private bool IsCollectionEmpty => !Children.Any();

        #endregion


        #region internal properties

        internal bool IsAnyParameterVisible => Children.Any(par => par.IsVisible);

        /// <summary>
        /// Hidden when it has no children or when its own rights are Notset; child visibility is
        /// not considered here.
        /// </summary>
        public bool IsVisible => !IsCollectionEmpty && _accsessRights != AccessRights.Notset;

        #endregion


        #region ITreeNode implementation

        public Statuses Status
        {
            get
            {
                // Unknown acts as "not computed yet": the first read derives the status from the
                // children without raising PropertyChanged.
                if (_status == Statuses.Unknown)
                {
                    if (Children.Any(cat => cat.Status == Statuses.Error))
                    {
                        _status = Statuses.Error;
                    }
                    else if (Children.Any(cat => cat.Status == Statuses.Changed))
                    {
                        _status = Statuses.Changed;
                    }
                    else
                    {
                        _status = Statuses.Normal;
                    }
                }

                return _status;
            }
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public List<ITreeNode> Children { get; private set; }

        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();
        public ObservableCollection<IContextCommand> ContextCommand => _contextCommand;

        public bool IsEnabled => true;

        public bool CompareType(ITreeNode node)
        {
            return node is ParameterCatalogueViewModel;
        }

        public string DataTemplate => "DefaultTemplate";

        #endregion

        public override string ToString()
        {
            return Name + " -> " + base.ToString();
        }
    }
}
