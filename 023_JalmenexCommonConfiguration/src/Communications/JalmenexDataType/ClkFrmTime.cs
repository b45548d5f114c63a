/*
 * A time-only variant of ClkFrmDateTime, written as XML type CLK_frm_Time. Its constructor always
 * passes false for DayMonthStartFromOne.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "CLK_frm_Time")]
    public class ClkFrmTime : ClkFrmDateTime
    {
        private ClkFrmTime()
        {
        }

        public ClkFrmTime(int size, byte clockTemplate, bool isBcd = false) : base(size, clockTemplate, isBcd, false)
        {
        }

        /// <summary>
        /// Rebuilds through that constructor, so the copy also holds false there.
        /// </summary>
        public override object Clone()
        {
            return new ClkFrmTime(this.Size, this.ClockTemplate, this.IsBcd);
        }

        public override string ToString()
        {
            return "CLK_frm_Time";
        }
    }
}
