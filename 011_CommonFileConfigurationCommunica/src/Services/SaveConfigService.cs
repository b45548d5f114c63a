/*
 * Holds parameters sorted by the Order of the first SaveConfigOption in each parameter's Options,
 * copied into a list at construction so that later enumeration keeps that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonFileConfigurationCommunication.Options;


namespace CommonFileConfigurationCommunication.Services
{
    [DataContract]
    public class SaveConfigService : IDeviceService
    {
        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "SaveConfigParameters";

        [DataMember]
        public IEnumerable<Parameter> SaveConfigParameters { get; private set; }

        public SaveConfigService(IEnumerable<Parameter> saveConfigParameters)
        {
            // Each parameter needs at least one SaveConfigOption, or First throws
            // InvalidOperationException. OrderBy is stable, so parameters with equal Order values
            // keep their input order.
            SaveConfigParameters = saveConfigParameters.OrderBy(p => p.Options.OfType<SaveConfigOption>().First().Order).ToList();            
        }
    }
}
