/*
 * Tree node holding one required numeric calibration point, read from the "value" key.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class CalibrationPoint : Node
    {
        [DataMember(Name = "value", IsRequired = true)]
        public double Value { get; set; }
    }
}
