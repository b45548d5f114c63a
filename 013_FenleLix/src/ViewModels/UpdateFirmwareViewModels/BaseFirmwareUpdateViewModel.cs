/*
 * Abstract base giving firmware-update view models a protected parent updater reference and a
 * settable AllowClose flag.
 */
using FenleLix.InfrastructureLayer.Adapters;
using DevExpress.Mvvm;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    public abstract class BaseFirmwareUpdateViewModel : ViewModelBase, IAllowCloseViewModel
    {
        protected FirmwareUpdaterViewModel ParentViewModel { get; set; }

        public bool AllowClose { get; set; }
    }
}
