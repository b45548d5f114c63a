namespace CalibrationCaseCommon.Types
{
    /// <summary>
    /// The coefficient a value stands for: slope K or offset B.
    /// </summary>
    public enum TypeCalibrationParameter
    {
        K,
        B
    }
}
