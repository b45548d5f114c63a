/*
 * Builds the ribbon button for IP address distribution, which is enabled from the start. A click
 * sends analytics, creates an add-device wizard for the current project, and tries to build the IP
 * distribution view model from the DHCP controller and the DHCP-configurable communications. If
 * that throws, a missing-adapter notification is shown and the click ends there. Otherwise DHCP is
 * started, and the wizard's search page is set to the distribution view or to an error view
 * depending on whether the start succeeded. The dialog is then shown, and DHCP is stopped in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Interfaces;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.ViewModels.AddDevicesViewModels;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка "Раздача ip адресов устройствам"
    /// </summary>
    [POCOViewModel]
    public class IpDestributionButtonViewModel : BaseRibbonButtonViewModel
    {
        public IpDestributionButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // The command gets no can-execute delegate, and IsEnabled is set to true.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new AsyncCommand(OpenIpDistribution),
                Title = Resources.IpDistributionTitle,
                EnabledTooltip = $"{Resources.IpDistributionTitle}  \n{Resources.IpDistributionTooltip}",
                LargeImageBitmap =  Icons32Pixel.IP,
                SmallImageBitmap = Icons16Pixel.IP,
                IsVisible = true,
                IsEnabled = true
            });
        }

        public static IpDestributionButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new IpDestributionButtonViewModel(parentViewModel));
        }

        private async Task OpenIpDistribution()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.IpDistributionTitle);
            
            var ipWizard = ViewModelSource.Create(() => new AddDeviceMainViewModel(ParentViewModel.Model.Project, ParentViewModel));

            IpDistributionViewModel ipDistributionViewModel;
            try
            {
                // Any exception here is reported as a missing adapter. The method returns before
                // DHCP is started, so Stop is not reached on this path.
                ipDistributionViewModel = IpDistributionViewModel.GetViewModel(ipWizard, ParentViewModel.Model.DhcpController, ParentViewModel.Model.Communications.OfType<IDhcpConfigurableCommunication>());
            }
            catch(Exception)
            {
                // ShowAsync is not awaited, so the click handler returns without waiting for the
                // notification.
                ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.IpDistribution_MissingAdapterErrorTitle, Resources.IpDistribution_NoAdapterError, false)).ShowAsync();
                return;
            }
            
            // Start is called with null. Its result only picks the search page, and Stop in
            // finally runs even when Start returned false.
            bool ip = ParentViewModel.Model.DhcpController.Start(null);
            try
            {
                if (ip)
                {
                    ipWizard.SearchViewModel = ipDistributionViewModel;
                }
                else
                {
                    ipWizard.SearchViewModel = new ErrorViewModel(Resources.DhcpLaunchErrorTxt);
                }
            
                ipWizard.DevicesViewModel = ViewModelSource.Create(() => new DevicesSelectionViewModel(ipWizard));
                // DHCP stays started while ShowDialog runs and is stopped by finally once it
                // returns or throws.
                ParentViewModel.AddDevicesDialogService.ShowDialog(new List<UICommand>(), Resources.IpDistribution, ipWizard);
            }
            finally
            {
                ParentViewModel.Model.DhcpController.Stop();
            }
        }
    }
}
