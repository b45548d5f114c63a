/*
 * Jalmenex STORED_DOT type: the constructor fixes Size at 1 and only the BCD flag varies. Clone
 * rebuilds from IsBcd, so a copy always has Size 1.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "STORED_DOT")]
    public class StoredDot : JalmenexBcdable
    {
        public StoredDot(bool isBcd = false)
        {
            Size = 1;
            IsBcd = isBcd;
        }

        private StoredDot()
        {
        }

        public override object Clone() => new StoredDot(IsBcd);

        public override string ToString() => "STORED_DOT";
    }
}
