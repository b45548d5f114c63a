/*
 * Confirmation page model that shows the update service's UpdateInfoMessage and exposes the upload
 * and cancel commands supplied by its creator. It adds no logic of its own.
 */
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm.DataAnnotations;
using System.Windows.Input;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// VM страницы подтверждения обновления
    /// </summary>
    [POCOViewModel]
    public class FirmwareConfirmationViewModel:BaseFirmwaveContentViewModel {
        /// <summary>
        /// Read from the service on every access, so it reflects the service's current message.
        /// </summary>
        public string ConfirmationText => _service.UpdateInfoMessage;

        public ICommand UploadFirmware { get; }
        public ICommand CancelUpdate { get;  }

        private readonly IFirmwareUpdateService _service;

        public FirmwareConfirmationViewModel(IFirmwareUpdateService service,ICommand uploadFirmware,ICommand cancelUpdate) {
            UploadFirmware = uploadFirmware;
            CancelUpdate = cancelUpdate;
            _service = service;
        }

    }
}
