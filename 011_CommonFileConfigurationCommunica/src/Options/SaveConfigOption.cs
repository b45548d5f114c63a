using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Marks a parameter written when the configuration is saved to the device; Order is its place
    /// in that sequence.
    /// </summary>
    [DataContract]
    public class SaveConfigOption : IOption
    {
        public SaveConfigOption(int order)
        {
            Order = order;
        }

        [DataMember]
        public int Order { get; private set; }

        [DataMember]
        public string Name { get; private set; } = "SaveConfigOption";
    }
}
