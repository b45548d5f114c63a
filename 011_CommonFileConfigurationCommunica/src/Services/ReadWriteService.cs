/*
 * Carries no state or behavior beyond its fixed service name; its role comes only from the
 * interfaces it implements.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;

namespace CommonFileConfigurationCommunication.Services
{
    [DataContract(IsReference = true)]
    public class ReadWriteService : IReadWriteService, IDeviceService
    {
        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "ReadWriteService";
    }
}
