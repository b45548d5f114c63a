namespace CalibrationUtilityTool.CommonObject.Type
{
    /// <summary>
    /// What a calibration case is chosen for: the whole device or one calibration container.
    /// </summary>
    public enum TypeCalibrationEntity
    {
        DeviceCalibration,
        Container
    }
}
