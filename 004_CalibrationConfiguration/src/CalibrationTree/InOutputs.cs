/*
 * Named group of sensors that a CalibrationTree uses for its inputs and its outputs. The
 * serialized name is a private key, and Name resolves it through ValueLinker.GetName on each read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class InOutputs : Catalog
    {
        [DataMember(Name = "name", IsRequired = true)]
        private string LinkedName { get; set; }

        [DataMember(Name = "sensors", IsRequired = true)]
        public List<Sensor> Sensors { get; set; }

        public string Name => ValueLinker.GetName(LinkedName);
    }
}
