/*
 * A data type of fixed Size 1 with an optional BCD flag, written as XML type STORED_DOT.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "STORED_DOT")]
    public class StoredDot : JalmenexBcdable
    {
        private StoredDot()
        {
        }

        public StoredDot(bool isBcd = false)
        {
            this.Size = 1;
            this.IsBcd = isBcd;
        }

        /// <summary>
        /// Only IsBcd is passed, so the copy's Size is always 1.
        /// </summary>
        public override object Clone()
        {
            return new StoredDot(this.IsBcd);
        }

        public override string ToString()
        {
            return "STORED_DOT";
        }
    }
}
