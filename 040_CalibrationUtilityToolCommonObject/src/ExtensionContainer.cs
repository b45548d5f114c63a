namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// Text form of a calibration container id.
    /// </summary>
    public static class ExtensionContainer
    {
        public static string ContainerIdToString(int id)
        {
            return "0x" + id.ToString("X");
        }
    }
}
