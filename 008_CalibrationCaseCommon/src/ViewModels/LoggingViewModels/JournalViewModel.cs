/*
 * Presents the logger's messages of one log kind as a journal list. The view is told to reload it
 * when the logger adds messages of that kind or clears its messages.
 */
namespace CalibrationCaseCommon.ViewModels.LoggingViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using Interface;
    using Logging;

    /// <summary> ViewModel окна с журналом </summary>
    [POCOViewModel]
    public class JournalViewModel
    {
        private readonly ICaseLogger _logger;

        /// <summary> Конструктор</summary>
        public JournalViewModel(ICaseLogger logger, TypeCaseLog kind)
        {
            Kind = kind;
            _logger = logger;
            // Subscribed once in the constructor, so the view model follows the logger from
            // creation on.
            _logger.MessagesChanged += LoggerMessagesChanged;
            _logger.MessagesСleaned += LoggerMessagesСleaned;
        }
        public TypeCaseLog Kind { get; }

        private void LoggerMessagesСleaned(object sender, System.EventArgs e)
        {
            this.RaisePropertyChanged(vm => vm.Journal);
        }

        private void LoggerMessagesChanged(object sender, CaseLogEventArgs e)
        {
            // Changes for other kinds are ignored. Cleaning always triggers a reload, because it
            // affects every kind.
            if (e.Kind != Kind) return;
            // The Journal getter builds a new filtered collection on every read, so raising the
            // change is enough to show new messages.
            this.RaisePropertyChanged(vm => vm.Journal);
        }

        /// <summary> Сообщения </summary>
        public ObservableCollection<CaseLogMessage> Journal => new ObservableCollection<CaseLogMessage>(_logger.Messages.Where(e=>e.Kind == Kind));

    }
}
