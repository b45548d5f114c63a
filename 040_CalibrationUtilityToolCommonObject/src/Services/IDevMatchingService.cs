using Configurer.CommonObjects.CommunicationClasses;

namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// Matches a device with its calibration map; registered under its own name.
    /// </summary>
    public interface IDevMatchingService : IDeviceService
    {
    }
}
