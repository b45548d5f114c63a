/*
 * Names a communication protocol and the channels it supports. Only Name and SupportedChannels are
 * serialized, so AvailableChannels is null after deserialization.
 */
namespace Jalmenex.CommonConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    [Serializable]
    public class Protocol
    {
        public Protocol()
        {
        }

        /// <summary>
        /// Copies the channels and selects the first one as the only supported channel. An empty
        /// sequence leaves both lists empty.
        /// </summary>
        public Protocol(string name, IEnumerable<Channels> availableChannels)
        {
            Name = name;
            AvailableChannels = new List<Channels>(availableChannels);
            SupportedChannels = new List<Channels>();
            if (AvailableChannels.Any())
                SupportedChannels.Add(AvailableChannels.First());
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray(ElementName = "SupportedChannels")]
        public List<Channels> SupportedChannels { get; set; }

        [XmlIgnore]
        public List<Channels> AvailableChannels { get; set; }
    }
}
