using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using CalibrationUtilityTool.CommonObject.Services;
using CalibrationUtilityTool.CommonObject.Type;
using Configurer.CommonObjects.ValueTypes;

namespace Adjustment.CommonMxCommunication.Services
{

    /// <summary>
    /// Exposes, per sensor-type key, the enum choices allowed for that sensor. Only the calibration
    /// tool registers it and its choices are not saved with a project.
    /// </summary>
    [DataContract]
    public class TypeSensorService:ITypeSensorService
    {
        public string Name => nameof(TypeSensorService);

        [DataMember]
        public IReadOnlyDictionary<int, IReadOnlyList<Enum>> ContainerItems { get; private set; }

        public TypeSensorService(IReadOnlyDictionary<int, IReadOnlyList<Enum>> containerItems)
        {
            ContainerItems = containerItems;
        }
    }
}
