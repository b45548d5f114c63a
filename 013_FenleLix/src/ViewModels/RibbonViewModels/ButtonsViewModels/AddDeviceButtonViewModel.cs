/*
 * Builds the ribbon button that opens the add-devices wizard. The button can run only while the
 * main window's model has a project. A click first reports itself for analytics. It then builds
 * the wizard around that project, adds a search step over the model's communications and a
 * selection step, and shows the wizard through the main window's add-devices dialog service with
 * no extra commands.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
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
    /// Кнопка "Добавить устройства": opens the search (scan / find) and selection wizard.
    /// </summary>
    [POCOViewModel]
    public class AddDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public AddDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // ViewModelSource gives the button DevExpress POCO change notification for its virtual
            // properties.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(OpenAddDevices, CanBeExecuted),
                Title = Resources.AddDevicesTxt,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.AddDevicesTxt, Resources.AddDevicesTooltip),
                SmallImageBitmap = Icons16Pixel.AddDevice,
                LargeImageBitmap = Icons32Pixel.AddDevice,
                IsVisible = true,
                IsEnabled = true
            });
        }

        public static AddDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new AddDeviceButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // Model may be null, so the null-conditional keeps the check from throwing before a
            // model exists.
            return ParentViewModel.Model?.Project != null;
        }

        private async Task OpenAddDevices()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.AddDevicesTxt);

            var wizard = ViewModelSource.Create(() => new AddDeviceMainViewModel(ParentViewModel.Model.Project, ParentViewModel));
            // Both steps receive the wizard itself, so the wizard must be created before them.
            wizard.SearchViewModel = ViewModelSource.Create(() => new DevicesSearchViewModel(ParentViewModel.Model.Communications, wizard));
            wizard.DevicesViewModel = ViewModelSource.Create(() => new DevicesSelectionViewModel(wizard));
            ParentViewModel.AddDevicesDialogService.ShowDialog(new List<UICommand>(), Resources.AddDevicesTxt, wizard);
        }
    }
}
