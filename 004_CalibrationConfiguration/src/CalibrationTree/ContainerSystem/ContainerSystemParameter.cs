/*
 * Parameter that implements IAccessRule through its required serialized "type" string and adds a
 * required AccessParameter. Because of the interface, it can be assigned as a
 * CalibrationCoefficient's AccessRule.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree.ContainerSystem
{
    [Serializable]
    [DataContract]
    public class ContainerSystemParameter : Parameter, IAccessRule
    {
        [DataMember(Name = "type", IsRequired = true)]
        public string Type { get; set; }

        [DataMember(Name = "accessParam", IsRequired = true)]
        public AccessParameter AccessParameter { get; set; }
    }
}
