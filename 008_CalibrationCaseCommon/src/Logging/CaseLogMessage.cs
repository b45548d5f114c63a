using System;

namespace CalibrationCaseCommon.Logging
{
    /// <summary>
    /// Сообщение журнала.
    /// </summary>
    public class CaseLogMessage
    {
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Метка времени.
        /// </summary>
        public DateTime TimeStamp { get; }

        /// <summary>
        /// Тип сообщения журнала.
        /// </summary>
        public TypeCaseLogMessage Type { get; }

        /// <summary>
        /// Тип записи журнала.
        /// </summary>
        public TypeCaseLog Kind { get; }

        /// <summary>
        /// Текст сообщения.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Признак последнего сообщения.
        /// </summary>
        public bool IsLast { get; set; }

        /// <summary>
        /// Конструктор сообщения журнала.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="timestamp">Метка времени.</param>
        /// <param name="kind">Тип записи журнала.</param>
        /// <param name="type">Тип сообщения журнала.</param>
        /// <param name="message">Текст сообщения.</param>
        public CaseLogMessage(int id, DateTime timestamp, TypeCaseLog kind, TypeCaseLogMessage type, string message)
        {
            // Every property except IsLast is fixed here. IsLast is changed later by the logger
            // when a newer instruction is pushed, so it is the only state that can change after
            // creation.
            Id = id;
            TimeStamp = timestamp;
            Type = type;
            Message = message;
            Kind = kind;
        }
    }
}
