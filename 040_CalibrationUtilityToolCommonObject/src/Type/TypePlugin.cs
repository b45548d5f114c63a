namespace CalibrationUtilityTool.CommonObject.Type
{
    /// <summary>
    /// Kind of matcher plug-in a device-matching rule names: one for the whole device or one for a
    /// calibration container.
    /// </summary>
    public enum TypePlugin
    {
        Device,
        Container
    }
}
