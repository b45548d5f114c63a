/*
 * A U-based data type named Enum, 2 bytes by default. Inside this namespace the name hides
 * System.Enum, so code here must qualify the system type.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    public class Enum : U
    {
        private Enum() : base(sizeof(ushort))
        {
        }

        public Enum(int size = sizeof(ushort), bool isBcd = false) : base(size, isBcd)
        {
        }

        public override object Clone()
        {
            return new Enum(this.Size, this.IsBcd);
        }

        public override string ToString()
        {
            return "Enum";
        }
    }
}
