namespace CalibrationUtilityTool.CommonObject.DeviceMap
{
    /// <summary>
    /// Device map of a calibratable device (its devices per direction and its register layout).
    /// </summary>
    public interface IConfigurationMap
    {
        string ProtocolType { get; }

        string Dev { get; }
    }
}
