/*
 * XML model of the matching configuration: a container holds protocols, and each protocol holds a
 * name attribute and its Device entries.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calibration.DeviceMatching.Models
{
    [Serializable]
    public class DeviceMatchingContainer
    {
        [XmlArrayItem("Protocol")]
        public List<ProtocolMatchingParameter> Protocols { get; set; }

        /// <summary>
        /// Builds a new array on each access, and these extra types are handed to the XmlSerializer
        /// when saving.
        /// </summary>
        public static Type[] KnownType
        {
            get
            {
                return new Type[]
                {
                    typeof(ProtocolMatchingParameter),
                    typeof(DeviceMatchingParameter)
                };
            }
        }
    }

    [Serializable]
	public class ProtocolMatchingParameter
	{
		/// <summary>
		/// 标准名称, 通信协议名称
		/// </summary>
		[XmlAttribute()]
		public string Name { get; set; }

		/// <summary>
		/// Each entry is written as a Device element inside the protocol's Devices list element.
		/// </summary>
		[XmlArrayItem("Device")]
		public List<DeviceMatchingParameter> Devices { get; set; }
	}
}
