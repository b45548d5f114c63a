using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace FenleLix.InfrastructureLayer.Adapters
{
    /// <summary>
    /// A device found again for a project device, with the protocol that found it.
    /// </summary>
    public class DeviceCommunicationData
    {
        public DeviceCommunicationData(Device device, ICommunication deviceCommunication)
        {
            Device = device;
            DeviceCommunication = deviceCommunication;
        }

        public Device Device { get; }
        public ICommunication DeviceCommunication { get; }
    }
}
