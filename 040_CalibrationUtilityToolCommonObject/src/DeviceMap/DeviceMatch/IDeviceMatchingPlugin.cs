using CalibrationUtilityTool.CommonObject.Type;

namespace CalibrationUtilityTool.CommonObject.DeviceMap.DeviceMatch
{
    /// <summary>
    /// A rule naming the matcher plug-in for a device identity.
    /// </summary>
    public interface IDeviceMatchingPlugin
    {
        string Identity { get; }

        TypePlugin PluginType { get; }

        string PluginName { get; }
    }
}
