/*
 * Builds a device information list by reading each configured parameter from a Jalmenex device
 * through the stored loader. Parameters are read one at a time in sequence order, and each read is
 * awaited before the next starts. Each raw value is turned into display text by its converter's
 * ConvertBack, which receives the parameter's current Value as its second argument.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Services.JalmenexProtocol
{
    [DataContract(IsReference = true)]
    public class JalmenexInfoService : IInfoService, IDeviceService, ICommunicationRequiredService
    {
        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "JalmenexInfoService";

        [DataMember]
        private JalmenexMasterLoader _loader;

        [DataMember]
        private IEnumerable<Parameter> _parameters;

        /// <summary>
        /// Загрузчик
        /// </summary>
        public ILoader Loader => _loader;

        /// <summary>
        /// The sequence is stored by reference, so it is enumerated again on every GetDeviceInfo
        /// call.
        /// </summary>
        public JalmenexInfoService(JalmenexMasterLoader loader, IEnumerable<Parameter> parameters)
        {
            _loader= loader;
            _parameters = parameters;
        }

        /// <summary>
        /// Информация об устройстве
        /// </summary>
        public async Task<DeviceInfo> GetDeviceInfo()
        {
            var mainInfo = new List<Tuple<string, string, string>>();
            foreach (var parameter in _parameters)
            {
                var val = Resources.NoData;
                // The cast throws for any parameter whose communication settings are not the
                // Jalmenex kind.
                var comm = (JalmenexParameterCommunication)parameter.CommunicationParameters;
                // A read or conversion that throws ends the whole call, and no partial DeviceInfo
                // is returned.
                var value = await _loader.ReadData(comm.Hash, comm.ChannelIndex, comm.Index);
                val = comm.Converter.ConvertBack(value, parameter.Value).ToString();
                // Each entry is (parameter name, converted text, null); the third item is left
                // null for every entry.
                mainInfo.Add(new Tuple<string, string, string>(parameter.Name, val, null));
            }

            // An empty parameter sequence gives a DeviceInfo with an empty list.
            return new DeviceInfo(mainInfo);
        }
    }
}
