/*
 * JSON data-contract wrapper that carries device-matching entries under the key "itms".
 */
using Jalmenex.Common.Tools.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calibration.DeviceMatching.Models
{
    [DataContract()]
    public class ContainerProtocolMatchingParameter
    {
        [DataMember(Name = "itms")]
        public List<DeviceMatchingParameter> Items { get; set; }
    }
}
