namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    /// <summary>
    /// Where a row stands in its calibration.
    /// </summary>
    public enum CalibrationStatus
    {
        Empty,
        InFixation,
        Calculated,
        Error,
        Written,
        NotSelected
    }
}
