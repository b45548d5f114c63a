/*
 * Builds the ribbon button that resets every selected device to factory default parameters. The
 * button starts disabled, and its AsyncCommand uses CanBeExecuted to decide when it may run. That
 * check needs at least one device, and all of them must be online, unlocked, not conflicted and
 * able to read and write. A click awaits an analytics event, then passes a list copy of the
 * selection to FactoryDefaultViewModel, which performs the reset.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class FactoryDefaultButtonViewModel : BaseRibbonButtonViewModel
    {
        #region ctor

        public FactoryDefaultButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // IsEnabled starts false, so the button stays inactive until the command's enable
            // check is evaluated.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(SetDefaultParameters, CanBeExecuted),
                Title = Resources.FactoryDefault,
                EnabledTooltip = Resources.FactoryDefault + " \n" + Resources.FactoryDefaultTooltip,
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ResetSettings,
                LargeImageBitmap = Icons32Pixel.ResetSettings,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static FactoryDefaultButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new FactoryDefaultButtonViewModel(parentViewModel));
        }

        #endregion

        #region private methods

        /// <summary>
        /// Check if reset to factory defaults button should be enabled
        /// </summary>
        private bool CanBeExecuted()
        {
            // Unlike the device-info button, any non-empty selection passes this step, and Any
            // stops at the first element.
            if (SelectedDevices == null || !SelectedDevices.Any())
                return false;

            // One failing device disables the button for the whole selection: with three devices
            // and one locked, the result is false.
            return SelectedDevices.All(dev => !dev.IsOffline)
                && SelectedDevices.All(dev => !dev.IsLocked)
                && SelectedDevices.All(dev => !dev.IsConflicted)
                && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IReadWriteService>() != null);
        }

        private async Task SetDefaultParameters()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters, Resources.FactoryDefault);

            // The selection is read again after the analytics await; if it is empty, nothing is
            // reset.
            if (!SelectedDevices.Any())
                return;
            
            // ToList takes a fixed copy of the current selection, so later selection changes do
            // not alter the set being reset.
            FactoryDefaultViewModel.Create(SelectedDevices.ToList()).SetDefault();
        }

        #endregion
    }
}
