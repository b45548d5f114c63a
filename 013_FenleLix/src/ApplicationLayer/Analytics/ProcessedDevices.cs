/*
 * Data contract that serializes a list of device id strings under the required member name
 * "processedDevices"; the constructor starts with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenleLix.ApplicationLayer.Analytics
{
    [DataContract]
    public class ProcessedDevices
    {
        [DataMember(Name = "processedDevices", IsRequired = true)]
        public List<string> DevicesIds { get; set; }

        public ProcessedDevices()
        {
            DevicesIds = new List<string>();
        }
    }
}
