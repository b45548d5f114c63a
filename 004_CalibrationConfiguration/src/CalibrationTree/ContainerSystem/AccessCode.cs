/*
 * Catalog node holding three required integer access parameters, serialized under "param1",
 * "param2" and "param3". AccessParameter embeds it as its AccessCode.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree.ContainerSystem
{
    [Serializable]
    [DataContract]
    public class AccessCode : Catalog
    {
        [DataMember(Name = "param1", IsRequired = true)]
        public int Param1 { get; set; }

        [DataMember(Name = "param2", IsRequired = true)]
        public int Param2 { get; set; }

        [DataMember(Name = "param3", IsRequired = true)]
        public int Param3 { get; set; }
    }
}
