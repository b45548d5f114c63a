using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Marks an Mx device's parameters as read and written by the configurer.
    /// </summary>
    [DataContract]
    public class MxReadWriteService : IReadWriteService, IDeviceService
    {
        public string Name => nameof(MxReadWriteService);
    }
}
