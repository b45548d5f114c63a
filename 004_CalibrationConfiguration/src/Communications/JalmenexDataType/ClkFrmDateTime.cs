/*
 * Two Jalmenex clock formats. ClkFrmDateTime carries a Size, a BCD flag, a byte clock template and
 * a flag for whether day and month count from one, all written as XML attributes. ClkFrmTime
 * derives from it, reuses those fields and differs in its XML type name and string form.
 */
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "CLK_frm_DateTime")]
    public class ClkFrmDateTime : JalmenexBcdable
    {
        [XmlAttribute]
        public byte ClockTemplate { get; set; }

        [XmlAttribute]
        public bool DayMonthStartFromOne { get; set; }

        public ClkFrmDateTime
        (
            int size,
            byte clockTemplate,
            bool isBcd = false,
            bool oneStart = false
        )
        {
            Size = size;
            IsBcd = isBcd;
            ClockTemplate = clockTemplate;
            DayMonthStartFromOne = oneStart;
        }

        protected ClkFrmDateTime()
        {
        }

        public override object Clone() => new ClkFrmDateTime(Size, ClockTemplate, IsBcd, DayMonthStartFromOne);

        public override string ToString() => "CLK_frm_DateTime";
    }

    [XmlType(TypeName = "CLK_frm_Time")]
    public class ClkFrmTime : ClkFrmDateTime
    {
        /// <summary>
        /// Passes no oneStart value to the base constructor, so DayMonthStartFromOne starts as
        /// false on every instance built here.
        /// </summary>
        public ClkFrmTime
        (
            int size,
            byte clockTemplate,
            bool isBcd = false
        ) : base(size, clockTemplate, isBcd)
        {
        }

        private ClkFrmTime()
        {
        }

        public override object Clone() => new ClkFrmTime(Size, ClockTemplate, IsBcd);

        public override string ToString() => "CLK_frm_Time";
    }
}
