using System;
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    /// <summary>
    /// Each data type must appear in XmlInclude to be saved or loaded as JalmenexDataType.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Float))]
    [XmlInclude(typeof(Ascii))]
    [XmlInclude(typeof(StoredDot))]
    [XmlInclude(typeof(ClkFrmDateTime))]
    [XmlInclude(typeof(U))]
    [XmlInclude(typeof(Enum))]
    [XmlInclude(typeof(Bool))]
    [XmlInclude(typeof(DecDot))]
    [XmlInclude(typeof(DecDotSgnd))]
    [XmlInclude(typeof(I))]
    [XmlInclude(typeof(ClkFrmTime))]
    public abstract class JalmenexBase : ICloneable
    {
        public abstract object Clone();

        [XmlAttribute]
        public int Size { get; set; }
    }
}
