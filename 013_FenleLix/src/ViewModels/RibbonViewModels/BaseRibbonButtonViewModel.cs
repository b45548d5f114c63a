using System.Collections.Generic;

namespace FenleLix.ViewModels.RibbonViewModels
{
    /// <summary>
    /// Base of the ribbon buttons that act on the devices selected in the main window.
    /// </summary>
    public abstract class BaseRibbonButtonViewModel
    {
        protected MainWindowViewModel ParentViewModel { get; set; }
        public MenuButtonViewModel Button { get; set; }

        protected IEnumerable<DeviceViewModel> SelectedDevices => ParentViewModel?.SelectedDevices;
    }
}
