/*
 * Supplies the ribbon button that opens a dialog for setting a device's user name. Its command
 * records analytics and builds a DeviceUserNameViewModel for the parent's first selected device
 * and the parent's graphics utility communication service. The dialog is then shown through the
 * parent's DeviceUserNameService.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels;
using System.Linq;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel()]
    public class SetDeviceUserNameButtonViewModel : BaseRibbonButtonViewModel
    {
        public SetDeviceUserNameButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // The command has no canExecute delegate, so availability rests on IsEnabled, which
            // starts false.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new AsyncCommand(() => SetDeviceUserName()),
                Title = Resources.SetDeviceUserName_ButtonTxt,
                SmallImageBitmap = Icons16Pixel.ScriptEdit,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static SetDeviceUserNameButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new SetDeviceUserNameButtonViewModel(parentViewModel));
        }

        public async System.Threading.Tasks.Task SetDeviceUserName()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.SetDeviceUserName_ButtonTxt);
            // The device is read from the parent's SelectedDevices. On an empty selection
            // FirstOrDefault gives null, and that null is passed on to Create.
            var deviceUserNameViewModel = DeviceUserNameViewModel.Create(ParentViewModel.SelectedDevices.FirstOrDefault(), ParentViewModel.GraphicsUtilityCommunicationService);
            // The dialog is shown with an empty command list and the SetDeviceUserName_Title
            // caption.
            ParentViewModel.DeviceUserNameService.ShowDialog(new System.Collections.Generic.List<DevExpress.Mvvm.UICommand>(), Resources.SetDeviceUserName_Title, deviceUserNameViewModel);
        }
    }
}
