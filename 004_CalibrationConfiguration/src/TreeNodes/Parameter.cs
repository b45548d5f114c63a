using System.Runtime.Serialization;
using Calibration.Configuration.Communications;

namespace Calibration.Configuration.TreeNodes
{
    /// <summary>
    /// A device value the calibration case reads or writes, with how it is reached on the device.
    /// </summary>
    [DataContract]
    public class Parameter : Node
    {
        public Parameter(int id, int parentId, string valueType) : base(id, parentId)
        {
            ValueType = valueType;
        }

        [DataMember(Name = "valueType")]
        public string ValueType { get; set; }

        [DataMember(Name = "view", EmitDefaultValue = false)]
        public string DesiredView { get; set; }

        [DataMember(Name = "defValue")]
        public object DefaultValue { get; set; }

        [DataMember(Name = "com")]
        public Communication Communication { get; set; }
    }
}
