/*
 * Holds a device's name, version and category as read-only values that are set once by the
 * constructor.
 */
using System;

namespace Configurer.CommonObjects.DeviceInfoClasses
{
    public class DeviceInfoData
    {
        public string Name { get; }
        public string Category { get; }
        public string Version { get; }

        /// <summary>
        /// The arguments come in name, version, category order, unlike the order of the properties.
        /// </summary>
        public DeviceInfoData(string name, string version, string category)
        {
            Name = name;
            Version = version;
            Category = category;
        }
    }
}
