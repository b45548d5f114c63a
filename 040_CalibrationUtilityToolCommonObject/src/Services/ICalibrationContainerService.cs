using System.Collections.Generic;
using Configurer.CommonObjects.CommunicationClasses;

namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// The device's calibration containers, keyed by container id.
    /// </summary>
    public interface ICalibrationContainerService : IDeviceService
    {
        Dictionary<int, CalibrationContainer> Containers { get; }

        void AddContainer(object node);
    }
}
