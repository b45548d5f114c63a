/*
 * Tree node wrapping the required integer timeout stored under the "value" key.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class MainTimeout : Node
    {
        [DataMember(Name = "value", IsRequired = true)]
        public int Value { get; set; }
    }
}
