/*
 * Collects the calibration containers found in a device, keyed by container ID, together with the
 * device communication. Both are data members, so the service is serialized with its state.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using CalibrationUtilityTool.CommonObject.Services;
using CommonMxCommunication.Communications;
using Node = CommonMxCommunication.DeviceStructs.Node;

namespace Adjustment.CommonMxCommunication.Services
{
    [DataContract]
    public class CalibrationContainerService : ICalibrationContainerService
    {
        public string Name =>  nameof(CalibrationContainerService);
        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public CalibrationContainerService(MxDeviceCommunication mxDeviceCommunication)
        {
            Communication = mxDeviceCommunication;
            Containers = new Dictionary<int, CalibrationContainer>();
        }

        [DataMember]
        public Dictionary<int, CalibrationContainer> Containers { get; private set; }

        /// <summary>
        /// The argument must be a Node, and the container ID comes from its FullValue. A later
        /// container with the same ID replaces the earlier one, so the last one added wins.
        /// </summary>
        public void AddContainer(object node)
        {
            var n = node as Node;
            var addContainer = new CalibrationContainer(n.Property.FullValue, n.Name);
            if (Containers.ContainsKey(addContainer.Id))
            {
                Containers[addContainer.Id] = addContainer;
            }
            else
            {
                Containers.Add(addContainer.Id, addContainer);
            }
        }
    }
}
