/*
 * Unsigned Jalmenex type that maps two raw ushort codes, FalseValue and TrueValue, to a boolean.
 * Size defaults to 2 and BCD to off through the U base constructor, and Clone rebuilds the
 * instance from all four values.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "Bool")]
    public class Bool : U
    {
        [XmlAttribute]
        public ushort FalseValue { get; set; }

        [XmlAttribute]
        public ushort TrueValue { get; set; }

        public Bool
        (
            ushort falseVal,
            ushort trueVal,
            int size = 2,
            bool isBcd = false
        ) : base(size, isBcd)
        {
            FalseValue = falseVal;
            TrueValue = trueVal;
        }

        private Bool()
            : base(2, false)
        {
        }

        public override object Clone() => new Bool(FalseValue, TrueValue, Size, IsBcd);

        public override string ToString() => "Bool";
    }
}
