using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.Native;
using CalibrationCaseCommon.Interface;
using Jalmenex.Common.Tools.Logging;

namespace CalibrationCaseCommon.Logging
{
    public class CaseLogger : ICaseLogger
    {
        /// <summary>
        /// Стек сообщений журнала.
        /// </summary>
        private readonly Stack<CaseLogMessage> _messages = new Stack<CaseLogMessage>();
        
        /// <summary>
        /// Добавление новой записи в журнал.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="kind">Тип записи.</param>
        /// <param name="type">Тип сообщения.</param>
        public void PushMessage(string message, TypeCaseLog kind, TypeCaseLogMessage type = TypeCaseLogMessage.Trace)
        {
            // Ids start at 1 and grow by one. The timestamp is local time at the moment of the
            // push.
            var caseLogMessage = new CaseLogMessage(GetNextId(), DateTime.Now, kind, type, message);
            // Only the newest instruction keeps IsLast. The flag is cleared on all earlier
            // messages, journal entries included.
            if (kind == TypeCaseLog.Instruction)
            {
                caseLogMessage.IsLast = true;
                _messages.ForEach(m => m.IsLast = false);
            }
            // The push happens before the event is raised, so handlers already see the entry.
            // Messages lists a copy, newest first.
            _messages.Push(caseLogMessage);
            OnChanged(caseLogMessage);
            // Only journal entries are written to the application trace log; instructions stay in
            // memory only.
            if (kind == TypeCaseLog.Journal)
                JalmenexLogging.LogTraceMessage(GetType(), nameof(PushMessage), string.Empty, message);
        }

        /// <summary>
        /// Получает следующий индекс для записи в журнал.
        /// </summary>
        /// <returns>Следующий индекс</returns>
        private int GetNextId()
        {
            // The whole stack is scanned on every push. After ClearMessages, numbering restarts at
            // 1.
            return _messages.Any() ? _messages.Max(e => e.Id) + 1 : 1;
        }

        /// <summary>
        /// Сообщения журнала.
        /// </summary>
        public IReadOnlyList<CaseLogMessage> Messages => _messages.ToList().AsReadOnly();

        /// <summary>
        /// Очищает журнал.
        /// </summary>
        public void ClearMessages()
        {
            // MessagesChanged is not raised on clear; listeners must also handle MessagesСleaned.
            _messages.Clear();
            OnСleaned();
        }

        /// <summary>
        /// Возникает, когда в журнал добавлена запись.
        /// </summary>
        public event EventHandler<CaseLogEventArgs> MessagesChanged;

        /// <summary>
        /// Возникает при очистке журнала.
        /// </summary>
        public event EventHandler MessagesСleaned;

        /// <summary>
        /// Метод запуска события MessagesChanged.
        /// </summary>
        private void OnChanged(CaseLogMessage msg)
        {
            MessagesChanged?.Invoke(this, new CaseLogEventArgs(msg.Kind));
        }

        /// <summary>
        /// Метод запуска события MessagesСleaned.
        /// </summary>
        private void OnСleaned()
        {
            MessagesСleaned?.Invoke(this, new EventArgs());
        }
    }
}
