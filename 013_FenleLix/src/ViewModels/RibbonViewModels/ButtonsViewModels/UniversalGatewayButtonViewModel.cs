/*
 * Supplies the ribbon button that opens the universal gateway dialog for one selected device. The
 * constructor wires an AsyncCommand to CanBeExecuted and ShowUniversalGatewayView. CanBeExecuted
 * enables the button only for a suitable single device. ShowUniversalGatewayView then builds a
 * UniversalGatewayViewModel from that device and the parent's notification service and project,
 * and shows it through the parent's dialog service.
 */
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class UniversalGatewayButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// The button starts disabled; CanBeExecuted decides when it becomes usable.
        /// </summary>
        public UniversalGatewayButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                IsEnabled = false,
                LargeImageBitmap = Icons32Pixel.Gateway,
                SmallImageBitmap = Icons16Pixel.Gateway,
                Title = Resources.UniversalGateway_ButtonTxt,
                EnabledTooltip = Resources.UniversalGateway_ButtonTxt,
                DisabledTooltip = Resources.SelectDeviceTxt,
                Command = new AsyncCommand(ShowUniversalGatewayView, CanBeExecuted)
            });
        }

        public static UniversalGatewayButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new UniversalGatewayButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Enabled only for exactly one selected device that is unlocked, not conflicted and
        /// exposes an IUniversalGatewayService; with two selected devices, Count() is 2 and the
        /// button stays disabled.
        /// </summary>
        private bool CanBeExecuted()
        {
            // Unlike the chart and offline checks used for time sync, neither is applied here.
            if (SelectedDevices != null && SelectedDevices.Count() == 1)
            {
                if (SelectedDevices.All(dev => !dev.IsLocked))
                {
                    if (SelectedDevices.All(dev => !dev.IsConflicted))
                    {
                        return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IUniversalGatewayService>() != null);
                    }
                }
            }
            return false;
        }

        private async Task ShowUniversalGatewayView()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.UniversalGateway_ButtonTxt);
            // Because of CanBeExecuted, this is the single selected device; FirstOrDefault would
            // give null if no device had the service.
            var deviceWithUniversalGateway =
                SelectedDevices.FirstOrDefault(
                    dev => dev.Device.DeviceCommunication.GetService<IUniversalGatewayService>() != null);
            var universalGatewayViewModel = ViewModelSource.Create(() => new UniversalGatewayViewModel(deviceWithUniversalGateway, ParentViewModel.NotificationService, ParentViewModel.Model.Project));
            // An empty command list means the dialog shows no command buttons from this call.
            ParentViewModel.DialogService.ShowDialog(
                new List<UICommand>(),
                Resources.UniversalGateway_Title, 
                universalGatewayViewModel);
        }
    }
}
