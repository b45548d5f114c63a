/*
 * Builds the ribbon button that reads the archives of the selected devices. It starts disabled
 * with a hint to select a device. Its check passes when at least one device is selected and every
 * selected device is online, unlocked and not conflicted, and its communication offers an archive
 * service. A click reports itself, copies the selection and hands it to an archive view model,
 * which does the reading.
 */
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.ViewModels.ArchiveViewModels;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка "Архив": reads the archives of the selected devices that offer them and saves each
    /// as CSV in the folder the user picks.
    /// </summary>
    [POCOViewModel]
    public class ArchiveButtonViewModel : BaseRibbonButtonViewModel
    {
        public ArchiveButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ReadArchive, CanBeExecuted),
                Title = Resources.ArchiveTitle,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.ArchiveTitle, Resources.ArchiveTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Archive,
                LargeImageBitmap = Icons32Pixel.Archive,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static ArchiveButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ArchiveButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // Any() rejects an empty selection, because All alone would return true on an empty
            // sequence.
            return SelectedDevices != null && SelectedDevices.Any()
                   && SelectedDevices.All(dev => !dev.IsOffline && !dev.IsLocked && !dev.IsConflicted
                                                 && dev.Device.DeviceCommunication.GetService<IArchiveService>() != null);
        }

        private async Task ReadArchive()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.ArchiveTitle);
            // ToList copies the current selection, so later selection changes do not alter the set
            // being read.
            var devices = SelectedDevices.ToList();
            var archiveViewModel = ViewModelSource.Create(() => new ArchiveViewModel(devices, ParentViewModel));
            await archiveViewModel.ReadArchive();
        }
    }
}
