namespace CalibrationCaseCommon.Logging
{
    /// <summary>
    /// Level of a case message.
    /// </summary>
    public enum TypeCaseLogMessage
    {
        Trace
    }
}
