/*
 * Abstract Parameter base for the per-channel setting types, adding a required serialized "type"
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace Calibration.Configuration.CalibrationTree.Base
{
    [Serializable]
    [DataContract]
    public abstract class ChannelSetting : Parameter
    {
        [DataMember(Name = "type", IsRequired = true)]
        public string Type { get; set; }
    }
}
