using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.TreeNodes;

namespace Calibration.Configuration.NodeParameters
{
    /// <summary>
    /// One calibrated direction: its calibration strategy and the parameters calibrated in it.
    /// </summary>
    [DataContract]
    public class CalibrationDevice
    {
        [DataMember(Name = "dir")]
        public TypeDirectionIO Direction { get; set; }

        [DataMember(Name = "type")]
        public string CalibrationType { get; set; }

        [DataMember(Name = "prms")]
        public List<CalibrationParameter> Parameters { get; set; } = new List<CalibrationParameter>();
    }
}
