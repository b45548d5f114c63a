namespace CalibrationCaseCommon.Types
{
    /// <summary>
    /// Outcome shown for a row: not calculated, coefficients within tolerance, or outside it.
    /// </summary>
    public enum Statuses
    {
        Normal,
        Success,
        Unsuccess
    }
}
