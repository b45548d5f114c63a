/*
 * Backs the offline device picker. It holds the shown configurations, the one the user selects,
 * and the one that will be added. Selecting a file-configuration or HART entry makes it the one to
 * add directly. Selecting any other entry shows the version chooser and passes the selection to
 * LoadVersionsForConfigurationHandler. DeviceVersions is the chooser given at creation.
 */
using System;
using System.Collections.ObjectModel;
using CommunicationsUiControls.ViewModels;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace OfflineCommunication.InfrastructureLayer.Adapters.ViewModels
{
    [POCOViewModel]
    public class OfflineViewModel
    {
        private DeviceConfigurationViewModel _selectedConfiguration;
        private bool _isDeviceVersionVisible;

        public delegate void LoadVersionsForConfiguration(DeviceConfigurationViewModel selectedConfiguration);
        /// <summary>
        /// This must be assigned before a versioned configuration is selected. The setter invokes
        /// it directly, which throws NullReferenceException when it is unset.
        /// </summary>
        public LoadVersionsForConfiguration LoadVersionsForConfigurationHandler;

        public ObservableCollection<DeviceConfigurationViewModel> DisplayedDeviceConfigs { get; set; }
        public DeviceConfigurationViewModel SelectedConfigurationToAdd { get; set; }

        public DeviceConfigurationViewModel SelectedConfiguration
        {
            get { return _selectedConfiguration; }
            set
            {
                _selectedConfiguration = value;
                // Clearing the selection hides the version chooser and returns before the
                // SelectedConfiguration notification. SelectedConfigurationToAdd keeps its
                // previous value.
                if (_selectedConfiguration == null)
                {
                    IsDeviceVersionVisible = false;
                    return;
                }
                // For a versioned entry this setter leaves SelectedConfigurationToAdd unchanged.
                // The chooser is made visible before the handler runs.
                if (IsVersioned(_selectedConfiguration))
                {
                    IsDeviceVersionVisible = true;
                    LoadVersionsForConfigurationHandler(_selectedConfiguration);
                }
                else
                {
                    IsDeviceVersionVisible = false;
                    SelectedConfigurationToAdd = _selectedConfiguration;
                }
                this.RaisePropertyChanged(vm => vm.SelectedConfiguration);
            }
        }

        public DeviceConfigurationVersionsViewModel DeviceVersions { get; set; }

        public bool IsDeviceVersionVisible
        {
            get { return _isDeviceVersionVisible; }
            set
            {
                _isDeviceVersionVisible = value;
                this.RaisePropertyChanged(vm => vm.IsDeviceVersionVisible);
            }
        }

        protected OfflineViewModel(DeviceConfigurationVersionsViewModel deviceConfigurationVersions)
        {
            DeviceVersions = deviceConfigurationVersions ?? throw new ArgumentNullException(nameof(deviceConfigurationVersions));
            DisplayedDeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();
            IsDeviceVersionVisible = false;
        }

        public static OfflineViewModel Create(DeviceConfigurationVersionsViewModel deviceConfigurationVersions)
        {
            return ViewModelSource.Create(() => new OfflineViewModel(deviceConfigurationVersions));
        }

        private static bool IsVersioned(DeviceConfigurationViewModel deviceConfigurationViewModel)
        {
            // Compares protocol names ordinally and case-sensitively against the two resource
            // strings.
            return deviceConfigurationViewModel.Protocol != Resources.FileConfiguration_ProtocolName
                    && deviceConfigurationViewModel.Protocol != Resources.HartProtocol_Name;
        }
    }
}
