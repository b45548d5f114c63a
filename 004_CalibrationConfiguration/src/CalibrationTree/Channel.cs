/*
 * One measuring channel inside a sensor. It carries a required composite name and calibration
 * algorithm, plus an optional list of settings and an optional signal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class Channel : Catalog
    {
        [DataMember(Name = "name", IsRequired = true)]
        public ComplexName ChannelName { get; set; }

        [DataMember(Name = "settings")]
        public List<ChannelSetting> Settings { get; set; }

        [DataMember(Name = "signal")]
        public Signal Signal { get; set; }

        [DataMember(Name = "calAlg", IsRequired = true)]
        public CalibrationAlgorithm CalibrationAlgorithm { get; set; }

        /// <summary>
        /// IsChanged is not a data member, so it is runtime-only state.
        /// </summary>
        public bool IsChanged { get; set; }
    }
}
