/*
 * Describes a device map by its protocol type, device, version number and description.
 */
namespace CalibrationUtilityTool.CommonObject.DeviceMap
{
    public interface IConfigurationMapMetadata
    {
        string ProtocolType { get; }

        string Dev { get; }

        int Ver { get; }

        string Description { get; }
    }
}
