/*
 * Adds an IsBcd XML attribute for the data types that accept a BCD flag.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    public abstract class JalmenexBcdable : JalmenexBase
    {
        [XmlAttribute]
        public bool IsBcd { get; set; }
    }
}
