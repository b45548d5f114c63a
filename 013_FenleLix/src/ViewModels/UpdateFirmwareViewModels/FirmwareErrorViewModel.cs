/*
 * Error page model that exposes the retry and cancel commands passed in by its creator, along with
 * a title built from a localized template.
 */
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Localization.Properties;
using System.Windows.Input;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// VM страницы ошибки обновления
    /// </summary>
    [POCOViewModel]
    public class FirmwareErrorViewModel {


        /// <summary>
        /// The brand's application title is inserted into the UploadFirmwareError format string on
        /// every read.
        /// </summary>
        public string Title => string.Format(Resources.UploadFirmwareError, FenleLix.Brand.Properties.Resources.AppTitleMessage);
        public ICommand RetryCommand { get; }
        public ICommand CancelCommand { get; }

        public FirmwareErrorViewModel(ICommand repeatCommand, ICommand cancelCommand) {
            RetryCommand = repeatCommand;
            CancelCommand = cancelCommand;
        }
    }
}
