/*
 * Hosts the firmware update dialog's current step view model and the link back to the main window.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareUpdaterViewModel : ViewModelBase
    {
        private BaseFirmwareUpdateViewModel _baseFirmwareUpdateViewModel;

        /// <summary>
        /// Main window view model; step view models reach its notification and file dialog services
        /// through this property.
        /// </summary>
        public MainWindowViewModel ParentViewModel { get; set; }

        /// <summary>
        /// The step currently shown; assigning a new step raises the change notification so the
        /// bound content area switches to it.
        /// </summary>
        public BaseFirmwareUpdateViewModel FirmwareUpdateContentControl
        {
            get { return _baseFirmwareUpdateViewModel; }
            set
            {
                _baseFirmwareUpdateViewModel = value;
                this.RaisePropertyChanged(vm => vm.FirmwareUpdateContentControl);
            }
        }

        public static FirmwareUpdaterViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new FirmwareUpdaterViewModel(parentViewModel));
        }

        protected FirmwareUpdaterViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }
    }
}
