/*
 * Holds a fixed set of parameters under a service name and marks that collection for data-contract
 * serialization. The constructor stores the given sequence reference as is, without copying or
 * checking it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonFileConfigurationCommunication.Services
{
    [DataContract]
    public class ConflictCheckService : IDeviceService
    {
        public ConflictCheckService(IEnumerable<Parameter> conflictCheckParameters)
        {
            ConflictCheckParameters = conflictCheckParameters;
        }        

        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "ConflictCheckService";

        [DataMember]
        public IEnumerable<Parameter> ConflictCheckParameters { get; private set; }
    }
}
