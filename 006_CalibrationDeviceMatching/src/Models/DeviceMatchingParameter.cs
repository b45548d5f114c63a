/*
 * One device-matcher entry that can be serialized two ways, as XML attributes in the configuration
 * file and as a JSON data contract with the short keys "id", "type" and "name".
 */
using System;
using System.Xml.Serialization;

using CalibrationUtilityTool.CommonObject.DeviceMap.DeviceMatch;
using CalibrationUtilityTool.CommonObject.Type;

using Calibration.DeviceMatching.Models;
using System.Runtime.Serialization;
namespace Calibration.DeviceMatching.Models
{
    [Serializable]
    [DataContract]
    public class DeviceMatchingParameter: IDeviceMatchingPlugin
    {
        /// <summary>
        /// 唯一标识符
        /// </summary>
        [DataMember(Name = "id")]
        [XmlAttribute()]
        public string Identity { get; set; }
        /// <summary>
        /// 匹配器类型
        /// </summary>
        [DataMember(Name = "type")]
        [XmlAttribute()]
        public TypePlugin PluginType { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember(Name = "name")]
        [XmlAttribute()]
        public string PluginName { get; set; }

    }
}
