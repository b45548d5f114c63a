using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    public class I : JalmenexBcdable
    {
        private I()
        {
        }

        public I(int size = sizeof(ushort), bool isBcd = false)
        {
            this.Size = size;
            this.IsBcd = isBcd;
        }

        public override object Clone()
        {
            return new I(this.Size, this.IsBcd);
        }

        public override string ToString()
        {
            return "I";
        }
    }
}
