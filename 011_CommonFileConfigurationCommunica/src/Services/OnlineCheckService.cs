/*
 * Holds a parameter set under a service name and marks the collection for data-contract
 * serialization. The given sequence is stored as is, and Name returns the same text as the
 * property name.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Services
{
    [DataContract]
    public class OnlineCheckService : IDeviceService
    {
        public OnlineCheckService(IEnumerable<Parameter> onlineCheckParameters)
        {
            OnlineCheckParameters = onlineCheckParameters;
        }

        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "OnlineCheckParameters";

        [DataMember]
        public IEnumerable<Parameter> OnlineCheckParameters { get; private set; }
    }
}
