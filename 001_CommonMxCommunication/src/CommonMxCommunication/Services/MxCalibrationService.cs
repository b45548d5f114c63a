using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Marks an Mx device as one the calibration tool adjusts; the tool reads the device's
    /// calibration containers itself.
    /// </summary>
    [DataContract]
    public class MxCalibrationService : ICalibrationService, IDeviceService
    {
        public string Name => nameof(MxCalibrationService);
    }
}
