/*
 * Root of the deserialized calibration configuration. It requires a protocol name, a device name
 * and a main timeout, and may hold input and output sensor groups. Inputs and Outputs are not
 * required, so either may stay null after deserialization.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class CalibrationTree : Catalog
    {
        [DataMember(Name = "protocol", IsRequired = true)]
        public string ProtocolName { get; set; }

        [DataMember(Name = "devName", IsRequired = true)]
        public DeviceParameter DeviceName { get; set; }

        [DataMember(Name = "timeout", IsRequired = true)]
        public MainTimeout MainTimeout { get; set; }

        [DataMember(Name = "inputs")]
        public InOutputs Inputs { get; set; }

        [DataMember(Name = "outputs")]
        public InOutputs Outputs { get; set; }
    }
}
