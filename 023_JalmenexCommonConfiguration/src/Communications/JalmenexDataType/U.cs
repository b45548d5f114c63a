/*
 * A data type of Size 2 by default with an optional BCD flag; Bool and Enum build on it.
 */
namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    public class U : JalmenexBcdable
    {
        /// <summary>
        /// Private, so derived types chain to the public constructor instead.
        /// </summary>
        private U()
        {
        }

        public U(int size = sizeof(ushort), bool isBcd = false)
        {
            this.Size = size;
            this.IsBcd = isBcd;
        }

        public override object Clone()
        {
            return new U(this.Size, this.IsBcd);
        }

        public override string ToString()
        {
            return "U";
        }
    }
}
