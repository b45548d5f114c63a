/*
 * Two BCD-capable Jalmenex types, DEC_dot and its signed form DEC_dot_SGND, which share a base
 * class but not each other. Each constructor fixes Size at 1, and Clone rebuilds from IsBcd alone,
 * so a copy always has Size 1.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "DEC_dot")]
    public class DecDot : JalmenexBcdable
    {
        public DecDot(bool isBcd = false)
        {
            Size = 1;
            IsBcd = isBcd;
        }

        private DecDot()
        {
        }

        public override object Clone() => new DecDot(IsBcd);

        public override string ToString() => "DEC_dot";
    }

    [XmlType(TypeName = "DEC_dot_SGND")]
    public class DecDotSgnd : JalmenexBcdable
    {
        public DecDotSgnd(bool isBcd = false)
        {
            Size = 1;
            IsBcd = isBcd;
        }

        private DecDotSgnd()
        {
        }

        public override object Clone() => new DecDotSgnd(IsBcd);

        public override string ToString() => "DEC_dot_SGND";
    }
}
