using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.NodeParameters;

namespace Calibration.Configuration.Services
{
    /// <summary>
    /// The calibrated directions of a case with their parameters and check points.
    /// </summary>
    [DataContract]
    public class CalibrationService
    {
        [DataMember(Name = "devs")]
        public List<CalibrationDevice> Devices { get; set; } = new List<CalibrationDevice>();
    }
}
