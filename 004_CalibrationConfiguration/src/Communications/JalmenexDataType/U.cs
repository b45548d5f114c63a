/*
 * Jalmenex type named U with a Size that defaults to 2 and an optional BCD flag; Clone copies
 * both.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    public class U : JalmenexBcdable
    {
        public U(int size = 2, bool isBcd = false)
        {
            Size = size;
            IsBcd = isBcd;
        }

        private U()
        {
        }

        public override object Clone() => new U(Size, IsBcd);

        public override string ToString() => "U";
    }
}
