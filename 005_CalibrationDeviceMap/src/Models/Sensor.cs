/*
 * A sensor range inside a parameter group: an id, an optional name and unit, and a min/max span.
 * ToString prefers the name and otherwise formats the range with a localized unit.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using CommonMxCommunication.ExtensionMethods;
using FenleLix.Localization.Properties;

namespace Calibration.DeviceMap.Models
{
    [DataContract]
    [Serializable]
    public class Sensor
    {
        [XmlAttribute]
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [XmlAttribute]
        [DataMember(Name = "n", EmitDefaultValue = false)]
        public string Name { get; set; }
        
        [XmlAttribute]
        [DataMember(Name = "un", EmitDefaultValue = false)]
        public string Unit { get; set; }

        /// <summary>
        /// With EmitDefaultValue off, a bound of 0 is omitted from the JSON.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "min", EmitDefaultValue = false)]
        public double MinValue { get; set; }

        [XmlAttribute]
        [DataMember(Name = "max", EmitDefaultValue = false)]
        public double MaxValue { get; set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            // For MinValue 0, MaxValue 100 and a unit lookup yielding "mA", this gives "0..100mA".
            // The numbers follow the current culture's format.
            return $"{MinValue}..{MaxValue}{GetUnit()}";
        }
        
        public string GetUnit()
        {
            try
            {
                // Unit serves as the resource key. If the lookup throws, the raw Unit text is
                // shown instead.
                return ResourceHelper.GetResourceLookup(typeof(Resources), Unit);
            }
            catch (Exception)
            {
                return Unit;
            }
        }
    }
}
