/*
 * Jalmenex ASCII data type whose Size is given by the caller; Clone builds a new instance with the
 * same Size.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "ASCII")]
    public class Ascii : JalmenexBase
    {
        public Ascii(int size)
        {
            Size = size;
        }

        private Ascii()
        {
        }

        public override object Clone() => new Ascii(Size);

        public override string ToString() => "ASCII";
    }
}
