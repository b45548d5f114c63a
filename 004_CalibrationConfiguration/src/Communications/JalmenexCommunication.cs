using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;

namespace Calibration.Configuration.Communications
{
    /// <summary>
    /// Передача данных по интерфейсу связи Jalmenex
    /// </summary>
    /// 
    [Serializable]
    [DataContract]
    public class JalmenexCommunication : Communication
    {
        /// <summary>
        /// Хеш имени параметра из JALMENEX
        /// </summary>
        /// 
        [XmlAttribute]
        [DataMember(Name = "hsh")]
        public string HashName { get; set; }

        /// <summary>
        /// Конкретный тип данных
        /// </summary>
        /// 
        /// <remarks>
        /// Естественно, используется в реализации Jalmenex-ASK связи
        /// </remarks>
        /// 
        [DataMember(Name = "dtype")]
        public JalmenexBase JalmenexDataType { get; set; }

        /// <summary>
        /// With EmitDefaultValue = false, a channel index of 0 is omitted on write and reads back
        /// as 0.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "chIdx", EmitDefaultValue = false)]
        public int ChannelIndex { get; set; }

        /// <summary>
        /// False is not written. Index is meaningful only when this flag is set.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "isIdx", EmitDefaultValue = false)]
        public bool IsIndexed { get; set; }

        /// <summary>
        /// Like chIdx, 0 is omitted on write.
        /// </summary>
        [DataMember(Name = "idx", EmitDefaultValue = false)]
        [XmlAttribute]
        public int Index { get; set; }
    }
}
