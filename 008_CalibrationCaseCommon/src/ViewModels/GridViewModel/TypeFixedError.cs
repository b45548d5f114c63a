namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    /// <summary>
    /// Why a check point could not be fixed.
    /// </summary>
    public enum TypeFixedError
    {
        NoSignal,
        SignalUnstable
    }
}
