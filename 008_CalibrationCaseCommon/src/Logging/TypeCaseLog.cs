namespace CalibrationCaseCommon.Logging
{
    /// <summary>
    /// Which journal a case message belongs to: the log, the instructions to the user, or the
    /// journal of calibration steps.
    /// </summary>
    public enum TypeCaseLog
    {
        Log,
        Instruction,
        Journal
    }
}
