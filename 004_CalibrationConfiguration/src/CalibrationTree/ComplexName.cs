/*
 * Composite name built from a private linked key and a private integer. FullName resolves the key
 * through ValueLinker.GetName and appends the number, so a resolved "Channel" with Value 2 gives
 * "Channel2".
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class ComplexName : Node
    {
        [DataMember(Name = "name", IsRequired = true)]
        private string LinkedName { get; set; }

        [DataMember(Name = "value", IsRequired = true)]
        private int Value { get; set; }

        private string Name => ValueLinker.GetName(LinkedName);

        public string FullName => Name + Value;
    }
}
