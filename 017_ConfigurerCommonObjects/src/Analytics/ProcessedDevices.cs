/*
 * Holds a serializable list of device ids, written with data-contract serialization and kept
 * non-null by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Configurer.CommonObjects.Properties;

namespace Configurer.CommonObjects.Analytics
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ProcessedDevices
    {
        /// <summary>
        /// Stored under the key processedDevices. IsRequired makes deserialization fail when that
        /// key is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "processedDevices", IsRequired = true)]
        public List<string> DevicesIds { get; set; }

        public ProcessedDevices()
        {
            DevicesIds = new List<string>();
        }
    }
}
