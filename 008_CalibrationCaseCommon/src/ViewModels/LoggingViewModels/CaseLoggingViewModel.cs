/*
 * Holds the journal shown in the case logging panel. Switching IsCheckInstruction or IsCheckLog on
 * replaces JournalContent with a new JournalViewModel for instruction or log entries from the
 * shared logger. The DevExpress POCO proxy calls the On…Changed methods when these virtual
 * properties change, so instances must be created through ViewModelSource.
 */
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Logging;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.ViewModels.LoggingViewModels
{
    [POCOViewModel]
    public class CaseLoggingViewModel 
    {
        private readonly ICaseLogger _logger;

        public virtual bool IsCheckInstruction { get; set; }

        protected void OnIsCheckInstructionChanged()
        {
            // Switching a flag off does nothing; the journal changes only when a flag turns on.
            if (IsCheckInstruction)
            {
                JournalContent = ViewModelSource.Create(() => new JournalViewModel(_logger, TypeCaseLog.Instruction));
                this.RaisePropertyChanged(e => e.JournalContent);
            }
        }

        public virtual bool IsCheckLog { get; set; }

        protected void OnIsCheckLogChanged()
        {
            if (IsCheckLog)
            {
                JournalContent = ViewModelSource.Create(() => new JournalViewModel(_logger, TypeCaseLog.Log));
                this.RaisePropertyChanged(e => e.JournalContent);
            }
        }

        public CaseLoggingViewModel(ICaseLogger logger)
        {
            _logger = logger;
        }

        public JournalViewModel JournalContentInstruction { get; private set; }

        public JournalViewModel JournalContent { get; private set;}
    }
}
