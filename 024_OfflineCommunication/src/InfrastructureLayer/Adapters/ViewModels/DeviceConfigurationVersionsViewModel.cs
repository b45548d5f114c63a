/*
 * Holds the version choices for one configuration and announces each pick through ValueChanged.
 * Instances come from Create, which builds the DevExpress POCO proxy that the property
 * notifications depend on.
 */
using System;
using System.Collections.Generic;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;

namespace OfflineCommunication.InfrastructureLayer.Adapters.ViewModels
{
    [POCOViewModel]
    public class DeviceConfigurationVersionsViewModel
    {
        private ComboBoxValues _selectedValue;

        public string Title => Resources.VersionTxt;

        public List<ComboBoxValues> PossibleValues { get; set; }

        public ComboBoxValues SelectedValue
        {
            get { return _selectedValue; }
            // Every assignment fires ValueChanged, even one that repeats the current value. The
            // event fires before the change notification for all properties.
            set
            {
                _selectedValue = value;
                OnValueChanged();
                this.RaisePropertiesChanged();
            }
        }

        public event EventHandler ValueChanged;

        protected DeviceConfigurationVersionsViewModel()
        { }

        public static DeviceConfigurationVersionsViewModel Create()
        {
            return ViewModelSource.Create(() => new DeviceConfigurationVersionsViewModel());
        }

        private void OnValueChanged()
        {
            // Subscribers get the selected Value as the sender, null when the selection is cleared.
            ValueChanged?.Invoke(SelectedValue?.Value, EventArgs.Empty);
        }
    }
}
