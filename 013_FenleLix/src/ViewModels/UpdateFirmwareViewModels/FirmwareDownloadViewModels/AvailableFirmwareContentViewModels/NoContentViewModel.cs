/*
 * Content shown when there is no firmware list to offer. It picks a headline and a second line of
 * localized text, depending on whether the cause was a lost connection or simply no new firmware.
 * Its package methods do nothing and complete at once.
 */
using System.Threading.Tasks;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;


namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels
{
    [POCOViewModel]
    public class NoContentViewModel : AvailableFirmwareContentViewModel
    {
        public virtual string MainCaption { get; set; }

        public virtual string AddCaption { get; set; }

        protected NoContentViewModel(FirmwareDownloaderViewModel parentViewModel, bool connectionError = false)
        {
            ParentViewModel = parentViewModel;

            // Captions are set in the constructor, so they are fixed for the life of the instance;
            // a different cause needs a new instance from Create.
            Initialize(connectionError);
        }

        /// <summary>
        /// Built through DevExpress ViewModelSource so the virtual caption properties raise change
        /// notifications to the view.
        /// </summary>
        public static NoContentViewModel Create(FirmwareDownloaderViewModel parentViewModel, bool connectionError = false) =>
            ViewModelSource.Create(() => new NoContentViewModel(parentViewModel, connectionError));

        private void Initialize(bool connectionError)
        {
            // The one flag selects both captions, so headline and description always come from the
            // same pair of resources.
            MainCaption = connectionError
                ? Resources.FirmwareAutoUpdate_InternetConnectionLostTitle
                : Resources.FirmwareAutoUpdate_NewFirmwareIsNotAvailableTxt;

            AddCaption = connectionError
                ? Resources.FirmwareAutoUpdate_InternetConnectionLostDescription
                : Resources.FirmwareAutoUpdate_NewAvailableFirmwareTxt;
        }

        public override Task LoadPackages()
        {
            return Task.FromResult(default(object));
        }

        public override void ReformPackages(bool isNeedToShowNewPackages)
        {
        }
    }
}
