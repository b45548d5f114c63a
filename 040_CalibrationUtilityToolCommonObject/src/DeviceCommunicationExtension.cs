namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// What the calibration tool hands to a device communication beside the link: its device map
    /// reader.
    /// </summary>
    public class DeviceCommunicationExtension
    {
        public DeviceCommunicationExtension(DeviceMapSerializer serializer)
        {
            Serializer = serializer;
        }

        public DeviceMapSerializer Serializer { get; }
    }
}
