/*
 * Parameter whose serialized "value" is kept as a private key. ParameterValue resolves that key
 * through ValueLinker.GetName on every read.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class DeviceParameter : Parameter
    {
        [DataMember(Name = "value", IsRequired = true)]
        private string LinkedValue { get; set; }

        public string ParameterValue => ValueLinker.GetName(LinkedValue);
    }
}
