/*
 * Reboots a Modbus device by writing its first configured parameter through the caller's device
 * communication, using the value of that parameter's DefaultValue attribute. Any failure ends as a
 * new CommunicationException, including an empty parameter list, a non-success write status or an
 * exception thrown by the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Localization.Properties;
using FormatException = System.FormatException;

namespace CommonFileConfigurationCommunication.Services.ModbusRtu
{
    [DataContract(IsReference = true)]
    public class ModbusProtocolRebootService : IRebootService, IDeviceService
    {
        /// <summary>
        /// Имя сервиса
        /// </summary>
        public string Name => "ModbusProtocolRebootService";

        [DataMember]
        private IEnumerable<Parameter> _parameters;

        public ModbusProtocolRebootService(IEnumerable<Parameter> parameters)
        {
            _parameters = parameters;
        }

        public async Task Reboot(IDeviceCommunication deviceCommunication)
        {
            try
            {
                var rebootParameter = _parameters.FirstOrDefault() ?? throw new InvalidOperationException();
                // If no attribute has the DefaultValue name, the value becomes null, and null is
                // what gets written.
                var defaultValue = rebootParameter.Attributes.FirstOrDefault(attribute => attribute.Name == Resources.DefaultValue)
                    ?.Value;

                // This assigns Value on the stored Parameter object itself, so the change remains
                // on it after the call.
                rebootParameter.Value = defaultValue;

                if ((await deviceCommunication.WriteParameters(new[] { rebootParameter })).Status !=
                    ReadWriteStatus.Success)
                    throw new CommunicationException();

            }
            catch (Exception)
            {
                throw new CommunicationException();
            }
        }
    }
}
