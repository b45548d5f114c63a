/*
 * Builds the ribbon button that opens the firmware update wizard for the selected devices. The
 * constructor wires an async command whose availability comes from CanBeExecuted, and the button
 * starts disabled. A click sends analytics, then builds a fresh wizard view model and a wizard
 * that uses the injected content factory. It moves the wizard to firmware selection for the
 * current selection and shows it through the parent's dialog service. Exceptions thrown while
 * building or showing the wizard are logged instead of being propagated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка загрузки версии для устройства
    /// </summary>
    [POCOViewModel]
    public class FirmwareUpdateButtonViewModel : BaseRibbonButtonViewModel
    {
        private readonly IFirmwareUpdateContentFactory _firmwareUpdateContentFactory;

        public FirmwareUpdateButtonViewModel(MainWindowViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            // A null factory fails here at construction, so ShowUpdateFirmwareWindow can use the
            // stored field on every click without checking it.
            _firmwareUpdateContentFactory = firmwareUpdateContentFactory ?? throw new System.ArgumentNullException("firmwareUpdateContentFactory");
            ParentViewModel = parentViewModel;
            
            // IsEnabled starts false, and CanBeExecuted is passed as the command's can-execute
            // delegate.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new AsyncCommand(ShowUpdateFirmwareWindow, CanBeExecuted, false, true),
                Title = Resources.UpdateDeviceTxt,
                EnabledTooltip = String.Format("{0} \n{1}", Resources.UpdateDeviceTxt, Resources.UploadFirmwareTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,

                SmallImageBitmap = Icons16Pixel.UpdateDevice,
                LargeImageBitmap = Icons32Pixel.UpdateDevice,

                IsVisible = true,
                IsEnabled = false
            });
        }

        /// <summary>
        /// Creating through ViewModelSource gives the POCO view model its generated features.
        /// </summary>
        public static FirmwareUpdateButtonViewModel Create(MainWindowViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            return ViewModelSource.Create(() => new FirmwareUpdateButtonViewModel(parentViewModel, firmwareUpdateContentFactory));
        }

        #region Методы обработки команд

        /// <summary>
        /// Проверка доступности выполнения комманды нажатия на кнопку загрузки версии
        /// </summary>
        /// <returns></returns>
        private bool CanBeExecuted()
        {
            // While the graphics utility service exists and reports a connection, the update is
            // blocked whatever devices are selected.
            if (ParentViewModel.GraphicsUtilityCommunicationService is {} graphicsService && graphicsService.IsConnected())
            {
                return false;
            }

            // есть выбранное устройство
            if (SelectedDevices != null && SelectedDevices.Count() == 1)
            {
                // With one selected device, it must be online, unlocked and not conflicted, and
                // its communication must expose an IFirmwareUpdateService.
                return !SelectedDevices.First().IsOffline
                       && !SelectedDevices.First().IsLocked
                       && !SelectedDevices.First().IsConflicted
                       && SelectedDevices
                           .All(dev => dev.Device.DeviceCommunication.GetService<IFirmwareUpdateService>() != null);
            }
            else if (SelectedDevices != null && SelectedDevices.Count() > 1)
            {
                // With several devices, every device must pass the same checks, so one offline,
                // locked or conflicted device disables the button. For example, three selected
                // devices with one locked gives false.
                return !SelectedDevices.Any(dev => dev.IsOffline)
                       && !SelectedDevices.Any(dev => dev.IsLocked)
                       && !SelectedDevices.Any(dev => dev.IsConflicted)
                       && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IFirmwareUpdateService>() != null);
            }
            // A null or empty selection reaches this line and disables the button.
            return false;
        }

        /// <summary>
        /// Окно загрузки версии для устройства
        /// </summary>
        /// <returns></returns>
        private async Task ShowUpdateFirmwareWindow()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Update, Resources.UpdateDeviceTxt);
            try
            {
                // A new wizard view model is built on each click, so each opening starts fresh.
                var unniversalWizardViewModel = FirmwareUpdaterViewModel.Create(ParentViewModel);
                
                var wizard = new FirmwareUpdaterWizard(
                    unniversalWizardViewModel,
                    _firmwareUpdateContentFactory);
                
                // The selection is copied with ToList before awaiting. The wizard is moved to the
                // selection step before ShowDialog, which displays the same view model.
                await wizard.MoveToFirmwareSelectionStep(SelectedDevices.ToList());
                ParentViewModel.FirmwareUpdateDialogService.ShowDialog(new List<UICommand>(), Resources.UploadFirmwareFullTitle, unniversalWizardViewModel);
            }
            catch (System.Exception ex)
            {
                // The error is logged with empty message fields, and the button stays usable for
                // another attempt.
                JalmenexLogging.LogErrorException(typeof(FirmwareUpdateButtonViewModel), nameof(ShowUpdateFirmwareWindow), "", ex, "");
            }
        }

        #endregion
    }
}
