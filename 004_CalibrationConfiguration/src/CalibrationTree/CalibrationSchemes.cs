/*
 * Holds two optional string paths, one for the reference-signal scheme and one for the
 * measuring-signal scheme, written by data contract as referenceSignal and measuringSignal.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calibration.Configuration.CalibrationTree.Base;
using JetBrains.Annotations;

namespace Calibration.Configuration.CalibrationTree
{
    [DataContract]
    [Serializable]
    public class CalibrationSchemes : Catalog
    {
        [DataMember(Name = "referenceSignal")]
        public string ReferenceSignalSchemePath { get; set; }

        [DataMember(Name = "measuringSignal")]
        public string MeasuringSignalSchemePath { get; set; }
    }
}
