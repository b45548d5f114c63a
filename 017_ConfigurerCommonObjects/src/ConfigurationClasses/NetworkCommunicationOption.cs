using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    /// <summary>
    /// Прокидывает разрешение в протокол параметрировани в стать доступен запрос на установку/чтения сетевого адреса устройства
    /// </summary>
    [DataContract]
    public class NetworkCommunicationOption : IOption
    {
        /// <summary>
        /// Marker option; only its type and Name carry meaning.
        /// </summary>
        [DataMember]
        public string Name { get; private set; } = nameof(NetworkCommunicationOption);
    }
}
