/*
 * A data type of fixed Size 1 with an optional BCD flag, written as XML type DEC_dot.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "DEC_dot")]
    public class DecDot : JalmenexBcdable
    {
        private DecDot()
        {
        }

        public DecDot(bool isBcd = false)
        {
            this.Size = 1;
            this.IsBcd = isBcd;
        }

        /// <summary>
        /// Only IsBcd is passed, so the copy's Size is always 1.
        /// </summary>
        public override object Clone()
        {
            return new DecDot(this.IsBcd);
        }

        public override string ToString()
        {
            return "DEC_dot";
        }
    }
}
