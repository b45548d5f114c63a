using System;

namespace CalibrationCaseCommon.Logging
{
    /// <summary>
    /// Предоставляет данные для событий, связанных с изменением записи журнала.
    /// </summary>
    public class CaseLogEventArgs : EventArgs
    {
        /// <summary>
        /// Only the kind is passed. Handlers read the text and ids from the logger's Messages.
        /// </summary>
        public CaseLogEventArgs(TypeCaseLog kind)
        {
            Kind = kind;
        }

        /// <summary>
        /// Тип записи журнала.
        /// </summary>
        public TypeCaseLog Kind { get; set; }
    }
}
