/*
 * A signed counterpart of DecDot with fixed Size 1 and an optional BCD flag, written as XML type
 * DEC_dot_SGND.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "DEC_dot_SGND")]
    public class DecDotSgnd : JalmenexBcdable
    {
        private DecDotSgnd()
        {
        }

        public DecDotSgnd(bool isBcd = false)
        {
            this.Size = 1;
            this.IsBcd = isBcd;
        }

        /// <summary>
        /// Only IsBcd is passed, so the copy's Size is 1.
        /// </summary>
        public override object Clone()
        {
            return new DecDotSgnd(this.IsBcd);
        }

        public override string ToString()
        {
            return "DEC_dot_SGND";
        }
    }
}
