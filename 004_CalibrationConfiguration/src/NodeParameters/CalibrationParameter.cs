/*
 * Data contract of one calibrated parameter in a case: its configuration under "cfg" and its check
 * points under "cps".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calibration.Configuration.NodeParameters
{
    [DataContract]
    public class CalibrationParameter
    {
        [DataMember(Name = "cfg")]
        public ConfigurationCalibrationParameter Configuration { get; set; }

        [DataMember(Name = "cps")]
        public List<CheckPoint> CheckPoints { get; set; } = new List<CheckPoint>();
    }
}
