/*
 * Parameter that carries a required AccessCode and that ContainerSystemParameter references as its
 * AccessParameter.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree.ContainerSystem
{
    [Serializable]
    [DataContract]
    public class AccessParameter : Parameter
    {
        [DataMember(Name = "accessCode", IsRequired = true)]
        public AccessCode AccessCode { get; set; }
    }
}
