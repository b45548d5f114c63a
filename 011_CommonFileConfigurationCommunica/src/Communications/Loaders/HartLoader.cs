/*
 * A data-contract serializable loader that holds serial-port settings as its only state.
 */
using System.Runtime.Serialization;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.Exceptions;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
    [DataContract]
    public class HartLoader : ILoader
    {
        [DataMember] private SerialPortDeviceCommunicationSettings _communicationSettings;

        public IDeviceCommunicationSettings CommunicationSettings
        {
            get => _communicationSettings;
            // The as-cast stores null for settings of any other type rather than throwing.
            set => _communicationSettings = value as SerialPortDeviceCommunicationSettings;
        }
    }
}
