/*
 * Parameter for a channel's signal, optionally linked to an ErrorsHolder serialized under the
 * "errorsRegister" key.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class Signal : Parameter
    {

        [DataMember(Name = "errorsRegister")]
        public ErrorsHolder ErrorsHolder { get; set; }
    }
}
