/*
 * One sensor inside an input or output group. It holds a name, calibration scheme images, an
 * optional accuracy, optional upper and lower limits, and its list of channels. Full name and unit
 * are stored as private keys and are resolved through ValueLinker.GetName on each read of FullName
 * and Unit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class Sensor : Catalog
    {
        [DataMember(Name = "name", IsRequired = true)]
        public string SensorName { get; set; }

        [DataMember(Name = "fullName", IsRequired = true)]
        private string LinkedFullName { get; set; }

        [DataMember(Name = "images", IsRequired = true)]
        public CalibrationSchemes CalibrationSchemes { get; set; }

        [DataMember(Name = "unit", IsRequired = true)]
        private string LinkedUnit { get; set; }

        /// <summary>
        /// Accuracy is not required, so it stays 0 when the key is absent.
        /// </summary>
        [DataMember(Name = "accuracy", IsRequired = false)]
        public int Accuracy { get; set; }

        [DataMember(Name = "maxLimit")]
        public object MaxLimit { get; set; }

        [DataMember(Name = "lowLimit")]
        public object LowLimit { get; set; }

        [DataMember(Name = "channels", IsRequired = true)]
        public List<Channel> Channels { get; set; }

        public string FullName => ValueLinker.GetName(LinkedFullName);

        public string Unit => ValueLinker.GetName(LinkedUnit);
    }
}
