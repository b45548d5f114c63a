/*
 * Marks a value as ASCII text of a given Size, written as XML type ASCII. ToString returns the
 * same name, which JalmenexCommunication hashes.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "ASCII")]
    public class Ascii : JalmenexBase
    {
        /// <summary>
        /// Private, so code elsewhere must pass a size.
        /// </summary>
        private Ascii()
        {
        }

        public Ascii(int size)
        {
            this.Size = size;
        }

        public override object Clone()
        {
            return new Ascii(this.Size);
        }

        public override string ToString()
        {
            return "ASCII";
        }
    }
}
