using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Marks the parameter that holds the device's firmware version.
    /// </summary>
    [DataContract]
    public class VersionInfoOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = "VersionInfoOption";
    }
}
