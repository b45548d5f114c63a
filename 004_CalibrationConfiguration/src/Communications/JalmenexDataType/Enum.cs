/*
 * Jalmenex enumeration type that adds nothing to U except its name. Size defaults to 2 and BCD to
 * off.
 */
using System;
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    public class Enum : U
    {
        public Enum(int size = 2, bool isBcd = false) : base(size, isBcd)
        {
        }

        private Enum()
            : base(2, false)
        {
        }

        public override object Clone() => new Enum(Size, IsBcd);

        public override string ToString() => "Enum";
    }
}
