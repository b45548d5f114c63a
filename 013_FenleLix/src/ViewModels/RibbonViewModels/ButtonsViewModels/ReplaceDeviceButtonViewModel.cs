/*
 * Supplies the ribbon button that edits one device's connection parameters. CanBeExecuted enables
 * its async command only for exactly one selected device that is neither locked nor conflicted.
 * ReplaceDevice records analytics and opens a ReplaceCommunicationViewModel through the parent's
 * replace-communication dialog service. After the dialog it raises change notifications for the
 * device's Address and AdditionalInfo, so bound views read them again.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using FenleLix.ViewModels.AddDevicesViewModels;
using System.Linq;
using System.Threading.Tasks;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel()]
    public class ReplaceDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public ReplaceDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            this.ParentViewModel = parentViewModel;
            this.Button = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new AsyncCommand(() => this.ReplaceDevice(), this.CanBeExecuted),
                Title = Resources.ChangeConnectionParameters,
                EnabledTooltip = string.Format("{0}  \n{1}", Resources.ChangeConnectionParameters, Resources.ChangeConnectionParametersTooltip),
                LargeImageBitmap = Icons32Pixel.NetSetting,
                SmallImageBitmap = Icons16Pixel.NetSetting,
                IsVisible = true,
            });
        }

        public static ReplaceDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ReplaceDeviceButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Проверяет, можно ли выполнить изменение параметров подключения устройства.
        /// </summary>
        private bool CanBeExecuted()
        {
            // For example, a selection of two devices makes Count return 2 and disables the
            // command. Because Count must be 1, the First calls that follow always have an
            // element.
            return SelectedDevices != null  //является обязательным, т.к. в XAML не задается свойство SelectedDevices
                && SelectedDevices.Count() == 1   //должно быть выделено одно устройство
                && !SelectedDevices.First().IsLocked   //не должно быть запущено обновление
                && !SelectedDevices.First().IsConflicted;   //не должно быть конфликтов
        }

        private async Task ReplaceDevice()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.ChangeConnectionParameters);
            // The dialog model gets the only selected device, the model's full communications
            // list, and the parent view model.
            var replaceCommunicationViewModel = ViewModelSource.Create(()
                    => new ReplaceCommunicationViewModel(SelectedDevices.First().Device,
                                                        ParentViewModel.Model.Communications, ParentViewModel));
            // An empty command list is passed, so no dialog buttons come from this call.
            // ShowDialog returns only after the dialog closes.
            ParentViewModel.ReplaceComDialogService.ShowDialog(new System.Collections.Generic.List<DevExpress.Mvvm.UICommand>(), Resources.ChangeConnectionParameters, replaceCommunicationViewModel);
            // These notifications run after the dialog, so a changed connection shows up in the
            // device's Address and AdditionalInfo.
            SelectedDevices.First().RaisePropertyChanged(vm => vm.Address);
            SelectedDevices.First().RaisePropertyChanged(vm => vm.AdditionalInfo);
        }
    }
}
