using System.Collections.Generic;
using Configurer.CommonObjects.CommunicationClasses;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// Per sensor-type key, the enum choices allowed for that sensor.
    /// </summary>
    public interface ITypeSensorService : IDeviceService
    {
        IReadOnlyDictionary<int, IReadOnlyList<Enum>> ContainerItems { get; }
    }
}
