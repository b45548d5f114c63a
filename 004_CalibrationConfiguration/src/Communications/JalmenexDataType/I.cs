using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    /// <summary>
    /// The signed integer type. The defaults are size 2 and not BCD.
    /// </summary>
    public class I : JalmenexBcdable
    {
        public I(int size = 2, bool isBcd = false)
        {
            // Size is not checked, so any int is accepted.
            Size = size;
            IsBcd = isBcd;
        }

        private I()
        {
        }

        public override object Clone() => new I(Size, IsBcd);

        public override string ToString() => "I";
    }
}
