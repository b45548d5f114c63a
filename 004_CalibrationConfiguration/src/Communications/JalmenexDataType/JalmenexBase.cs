/*
 * Abstract root of the Jalmenex data types: every type has a Size attribute and must supply Clone,
 * and JalmenexBcdable adds an IsBcd flag. The XmlInclude list lets XmlSerializer read and write
 * each listed subclass through a member typed as JalmenexBase, so a new subclass needs its own
 * entry there.
 */
using System;
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    /// <summary>
    /// Тип данных протокола Jalmenex-ASK
    /// </summary>
    /// 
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
        [XmlAttribute]
        public int Size { get; set; }

        public abstract object Clone();

        protected JalmenexBase()
        {
        }
    }

    public abstract class JalmenexBcdable : JalmenexBase
    {
        [XmlAttribute]
        public bool IsBcd { get; set; }

        protected JalmenexBcdable()
        {
        }
    }
}
