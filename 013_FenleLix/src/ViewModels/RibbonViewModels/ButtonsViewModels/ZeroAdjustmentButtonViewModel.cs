/*
 * Backs the ribbon zero adjustment button, which is shown only when every selected device reports
 * the protocol name held in Resources.HartProtocol_Name. The constructor builds a POCO
 * MenuButtonViewModel that starts hidden and disabled and pairs AdjustZero with the CanBeExecuted
 * guard. Create wraps construction in ViewModelSource. AdjustZero hands the qualifying devices and
 * the parent's NotificationService to a ZeroAdjustmentViewModel, which carries out the adjustment.
 */
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class ZeroAdjustmentButtonViewModel : BaseRibbonButtonViewModel
    {
        public ZeroAdjustmentButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(AdjustZero, CanBeExecuted),
                Title = Resources.ZeroAdjustment_ButtonTxt,
                EnabledTooltip = string.Format("{0}", Resources.ZeroAdjustment_ButtonTxt),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ZeroAdjustment,
                LargeImageBitmap = Icons32Pixel.ZeroAdjustment,
                IsVisible = false,
                IsEnabled = false,
            });
        }

        public static ZeroAdjustmentButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ZeroAdjustmentButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Besides deciding whether the command may run, this guard also sets the button's
        /// visibility, so visibility follows each evaluation. Unlike the read and write guards, it
        /// does not check whether devices are offline.
        /// </summary>
        private bool CanBeExecuted()
        {
            if (SelectedDevices != null)
            {
                // All is true on an empty list, so an empty non-null selection shows the button
                // while the checks below keep it disabled. A null selection leaves visibility
                // unchanged.
                Button.IsVisible = SelectedDevices.All(dev => dev.Device.DeviceCommunication.ProtocolName == Resources.HartProtocol_Name);
            }
            
            if(SelectedDevices == null || !SelectedDevices.Any())
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsLocked))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsConflicted))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => dev.Device.DeviceCommunication.ProtocolName == Resources.HartProtocol_Name))
            {
                return false;
            }

            return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IZeroAdjustmentService>() is not null);
        }

        private async Task AdjustZero()
        {
            // Only devices that supply an IZeroAdjustmentService are passed on. If none do, the
            // method returns without creating the adjustment view model.
            var zeroadjustedDevices = SelectedDevices.Where(dev => dev.Device.DeviceCommunication.GetService<IZeroAdjustmentService>() is not null).ToList();

            if (!zeroadjustedDevices.Any())
            {
                return;
            }

            var zeroVm = ZeroAdjustmentViewModel.Create(zeroadjustedDevices, ParentViewModel.NotificationService);
            await zeroVm.ZeroAdjust();
        }
    }
}
