/*
 * A U-based data type that also stores the raw ushort values for false and true. Its name Bool
 * keeps it apart from U in identity hashes.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "Bool")]
    public class Bool : U
    {
        [XmlAttribute]
        public ushort FalseValue { get; set; }

        [XmlAttribute]
        public ushort TrueValue { get; set; }

        /// <summary>
        /// With no arguments, Size is sizeof(ushort), which is 2, and IsBcd is false.
        /// </summary>
        private Bool() : base(sizeof(ushort))
        {

        }

        public Bool(ushort falseVal, ushort trueVal, int size = sizeof(ushort), bool isBcd = false) : base(size, isBcd)
        {
            this.FalseValue = falseVal;
            this.TrueValue = trueVal;
        }

        public override object Clone()
        {
            return new Bool(this.FalseValue, this.TrueValue, this.Size, this.IsBcd);
        }

        public override string ToString()
        {
            return "Bool";
        }
    }
}
