namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System;
    /// <summary> Аргументы события нестабильных сигналов</summary>
    public class UnstableFixedErrorEventArgs : FixedErrorEventArgs
    {
  
        /// <summary> Процент неисправности </summary>
        public double Percent { get; }

   
        /// <summary>
        /// Percent is passed as given; no range is enforced here.
        /// </summary>
        public UnstableFixedErrorEventArgs(TypeFixedError error, double percent) : base(error)
        {
            Percent = percent;
        }
    }
    /// <summary> Аргументы события о регистрации статуса ошибки фиксации </summary>
    public class FixedErrorEventArgs : EventArgs
    {
        /// <summary> Тип ошибки</summary>
        public TypeFixedError Error { get; }

        public FixedErrorEventArgs(TypeFixedError error)
        {
            Error = error;
        }
    }
}
