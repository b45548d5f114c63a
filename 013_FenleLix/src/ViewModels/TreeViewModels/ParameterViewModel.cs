using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using FenleLix.Classes;
using FenleLix.Factories;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.InfrastructureLayer.Adapters.TemplateSelectors;
using PluginsCommonAccessLibrary;
using Jalmenex.Common.Tools.Logging;

namespace FenleLix.ViewModels.TreeViewModels
{
    /// <summary>
    /// Tree leaf wrapping a model Parameter; value, change flag, status and error text all live on
    /// the model and are read through.
    /// </summary>
    public sealed class ParameterViewModel : BaseTreeNodeViewModel, ITemplateElement, ITreeNodeParameter, System.ComponentModel.IDataErrorInfo
    {
        public Parameter Parameter { get; private set; }
        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();

        private bool _isAttributeVisible;
        private readonly ITypableValueFactory _factory;
        private List<ITreeNode> _children;
        public ParameterViewModel(Parameter parameter, ITypableValueFactory factory)
        {
            Parameter = parameter;
            // Model events are subscribed for the lifetime of the model and never removed.
            Parameter.StatusChanged += OnParameterStatusChanged;
            Parameter.ValueChanged += OnParameterValueChanged;

            _factory = factory;

            _children = new List<ITreeNode>();
            foreach (var atr in Parameter.Attributes)
            {
                var attributeVm = new AttributeViewModel(atr, factory);
                attributeVm.ValueChanged += AttributeVmOnValueChanged;
                _children.Add(attributeVm);
            }

            CheckForErrors();
        }

        private void CheckForErrors()
        {
            // A faulty value on a parameter with Notset rights is never shown, so it is logged
            // rather than left unseen.
            if (Parameter.IsValueError && Parameter.AccessRights == AccessRights.Notset)
            {
                JalmenexLogging.LogErrorMessage(typeof(ParameterViewModel),
                    nameof(CheckForErrors),
                    @"Invisible parameter: " + Parameter.Name,
                    $@"Value = {Parameter.Value}","");
            }
        }

        #region public properties

        public string Name => Parameter.Name;

        public ITypableValue Value
        {
            get
            {
                // A new typed value is built from the model on every read, so two reads are
                // separate objects and edits to one are not seen by the other until assigned back.
                return _factory.CreateITypableValue(Parameter);
            }
            set
            {
                // Marked changed before the model value is written, so listeners raised by the
                // write already see IsChanged as true.
                IsChanged = true;
                Parameter.Value = value.ModelValue;
                OnValueChanged();
                OnPropertyChanged(() => IsValueError);
            }
        }

        public bool IsChanged
        {
            get
            {
                return Parameter.IsChanged;
            }
            private set
            {
                if (Parameter.IsChanged == value)
                {
                    return;
                }
                Parameter.IsChanged = value;
                OnPropertyChanged(() => IsChanged);
            }
        }

        public bool IsValueError => Parameter.IsValueError;

        internal bool IsAttributeVisible
        {
            get
            {
                return _isAttributeVisible;
            }
            set
            {
                if (IsAttributeVisible == value)
                {
                    return;
                }
                _isAttributeVisible = value;
                OnPropertyChanged(() => IsAttributeVisible);

                if (value)
                {
                    OnAttributeExpanded();
                }
            }
        }

        #endregion

        public string Error => Parameter.ErrorText;
        public ElementType ElementType => Parameter.ParameterType;
        internal string Suffix => Parameter.Suffix;
        public ElementDesiredView DesiredView => Parameter.DesiredView;

        public List<ITreeNode> Children
        {
            get
            {
                return _children;
            }
            set
            {
                _children = value;
            }
        }

        public ObservableCollection<IContextCommand> ContextCommand => _contextCommand;

        public bool IsVisible
        {
            get
            {
                // Expert parameters are hidden yet still enabled in IsEnabled; only Common and
                // Expert rights allow editing.
                switch (Parameter.AccessRights)
                {
                    case AccessRights.Expert:
                        return false;
                    case AccessRights.Notset:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                switch (Parameter.AccessRights)
                {
                    case AccessRights.Common:
                        return true;
                    case AccessRights.Expert:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool CompareType(ITreeNode node)
        {
            var casted = node as ParameterViewModel;
            if (casted == null)
            {
                return false;
            }

            // Each side builds a fresh typed value through the factory, then compares their types.
            return Value != null && Value.CompareType(casted.Value);
        }

        public Statuses Status
        {
            get
            {
                if (Parameter.Status is ErrorStatus)
                {
                    return Statuses.Error;
                }
                if (Parameter.Status is EditedStatus)
                {
                    return Statuses.Changed;
                }

                return Statuses.Normal;
            }
        }

        private void OnParameterStatusChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(() => Status);
        }

        private void OnParameterValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(() => Value);

            OnValueChanged();
        }

        private void AttributeVmOnValueChanged(object sender, EventArgs eventArgs)
        {
            OnValueChanged();
        }

        public event EventHandler AttributeExpanded;
        private void OnAttributeExpanded()
        {
            AttributeExpanded?.Invoke(this, EventArgs.Empty);
        }

        //WPF binding error tooltip
        public string this[string columnName]
        {
            get
            {
                // The attributes column never shows the parameter's error; every other column
                // shows the same error text.
                if (columnName == "Attributes")
                {
                    return "";
                }
                return Parameter.ErrorText;
            }
        }

        public string DataTemplate
        {
            get
            {
                // The desired view overrides the element type; otherwise the template key is the
                // type name plus "Template", so each ElementType needs a matching resource.
                if (DesiredView == ElementDesiredView.BitMask)
                {
                    return "BitMaskTemplate";
                }
                else if (DesiredView == ElementDesiredView.PhoneNumber)
                {
                    return "PhoneTemplate";
                }
                else if (DesiredView == ElementDesiredView.Hex)
                {
                    return "HexTemplate";
                }

                return ElementType + "Template";
            }
        }

        public object Guid => Parameter.Id;

        public override string ToString()
        {
            return string.Format("{0} -> {1}", Name, base.ToString());
        }
    }
}
