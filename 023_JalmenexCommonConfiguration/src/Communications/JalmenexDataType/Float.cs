/*
 * A data type of 4 bytes by default that can flag an attached timestamp. It has no BCD flag, so it
 * derives from JalmenexBase directly.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    public class Float : JalmenexBase
    {
        [XmlAttribute]
        public bool HasTimeStamp { get; set; }

        private Float()
        {
        }

        public Float(int size = 4, bool hasTimeStamp = false)
        {
            this.Size = size;
            this.HasTimeStamp = hasTimeStamp;
        }

        /// <summary>
        /// Copies both Size and HasTimeStamp.
        /// </summary>
        public override object Clone()
        {
            return new Float(this.Size, this.HasTimeStamp);
        }

        public override string ToString()
        {
            return "Float";
        }
    }
}
