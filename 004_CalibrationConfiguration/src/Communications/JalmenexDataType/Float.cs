/*
 * Jalmenex floating-point type whose Size defaults to 4, with a HasTimeStamp flag written as an
 * XML attribute. It has no BCD flag, and Clone copies both values.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    public class Float : JalmenexBase
    {
        public Float
        (
            int size = 4,
            bool hasTimeStamp = false
        )
        {
            Size = size;
            HasTimeStamp = hasTimeStamp;
        }

        [XmlAttribute]
        public bool HasTimeStamp { get; set; }

        private Float()
        {
        }

        public override object Clone() => new Float(Size, HasTimeStamp);

        public override string ToString() => "Float";
    }
}
