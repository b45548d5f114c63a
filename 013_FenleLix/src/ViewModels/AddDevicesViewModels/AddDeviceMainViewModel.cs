using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.Messages;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    /// <summary>
    /// View model of adding device window.
    /// </summary>
    [POCOViewModel]
    public class AddDeviceMainViewModel : ISupportParentViewModel, ICanAddDevices
    {
        /// <summary>
        /// Device search view model.
        /// </summary>
        public virtual ICancellableSearch SearchViewModel { get; set; }

        /// <summary>
        /// View model, containing list of finded devices.
        /// </summary>
        public virtual ICanAddDevices DevicesViewModel { get; set; }

        /// <summary>
        /// Is waiting progress ring active.
        /// </summary>
        public virtual bool IsProgressRingActive { get; set; }

        /// <summary>
        /// Parent view model.
        /// </summary>
        public object ParentViewModel { get; set; }

        /// <summary>
        /// Holds only the part before the first '|' of the assigned value.
        /// </summary>
        private string _errorText;

        /// <summary>
        /// Error text.
        /// </summary>
        public virtual string ErrorText
        {
            get => _errorText;
            set
            {
                // Format is "message|header"; with no '|' the header falls back to
                // Resources.DeviceSearch. Null value throws here.
                string[] errorText = value.Split('|');
                _errorText = errorText.FirstOrDefault();
                // Empty or whitespace text clears the error without a notification.
                if (!string.IsNullOrWhiteSpace(_errorText))
                {
                    // With several '|' separators, the last segment is the header and middle
                    // segments are dropped.
                    NotificationService.CreateCustomNotification(new NotificationViewModel(errorText.Length > 1 ? errorText.Last() : Resources.DeviceSearch, _errorText, false)).ShowAsync();
                }

                // Raised on every set, even when the text is unchanged.
                this.RaisePropertyChanged(vm => vm.ErrorText);
            }
        }

        /// <summary>
        /// Notification service.
        /// </summary>
        public INotificationService NotificationService => ParentViewModel.GetService<INotificationService>();

        /// <summary>
        /// Project.
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// Cancels the search and broadcasts a closing message when the window closes.
        /// </summary>
        public ICommand ClosingCommand { get; }

        /// <summary>
        /// Adding device to finded devices.
        /// </summary>
        /// <param name="device">Device <see cref="Device"/>.</param>
        public void AddDevice(Device device)
        {
            // Forwarded to the list view model; duplicate handling happens there.
            DevicesViewModel.AddDevice(device);
        }

        /// <summary>
        /// Adding devices to finded devices.
        /// </summary>
        /// <param name="devices">List of <see cref="Device"/>.</param>
        public void AddDevices(IEnumerable<Device> devices)
        {
            // Forwarded to the list view model.
            DevicesViewModel.AddDevices(devices);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="AddDeviceMainViewModel"/> class.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="parentVm">Parent view model.</param>
        public AddDeviceMainViewModel(Project project, object parentVm)
        {
            // Project is read by the list view model to spot devices already in the project.
            Project = project;
            ParentViewModel = parentVm;
            // Created once; OnClosing needs SearchViewModel to be set before the window closes.
            ClosingCommand = new DelegateCommand(OnClosing);
        }

        /// <summary>
        /// Closing procedure.
        /// </summary>
        private void OnClosing()
        {
            // The search is cancelled before the closing message is sent, so no late results reach
            // a closing window.
            SearchViewModel.CancelSearch();
            // Sent through the default messenger; any subscriber can react to the window closing.
            Messenger.Default.Send(new ControlClosingMessage());
        }
    }
}
