/*
 * Names a calibrated parameter, with optional title, unit and type. The optional ones are left out
 * of the JSON when null because EmitDefaultValue is false.
 */
using System.Runtime.Serialization;

namespace Calibration.Configuration.NodeParameters
{
    [DataContract]
    public class ConfigurationCalibrationParameter
    {
        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "t", EmitDefaultValue = false)]
        public string Title { get; set; }

        [DataMember(Name = "un", EmitDefaultValue = false)]
        public string Unit { get; set; }

        [DataMember(Name = "tp", EmitDefaultValue = false)]
        public string Type { get; set; }
    }
}
