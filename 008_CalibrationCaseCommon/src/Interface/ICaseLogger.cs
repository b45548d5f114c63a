using System;
using System.Collections.Generic;
using CalibrationCaseCommon.Logging;

namespace CalibrationCaseCommon.Interface
{
    /// <summary>
    /// The journals of a calibration case, newest message first.
    /// </summary>
    public interface ICaseLogger
    {
        void PushMessage(string message, TypeCaseLog kind, TypeCaseLogMessage type = TypeCaseLogMessage.Trace);

        IReadOnlyList<CaseLogMessage> Messages { get; }

        void ClearMessages();

        event EventHandler<CaseLogEventArgs> MessagesChanged;

        event EventHandler MessagesСleaned;
    }
}
