/*
 * Describes a clock date-time value by its Size, a BCD flag, a clock template byte and whether day
 * and month count from one. It is written as XML type CLK_frm_DateTime.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications.JalmenexDataType
{
    [XmlType(TypeName = "CLK_frm_DateTime")]
    public class ClkFrmDateTime : JalmenexBcdable
    {
        [XmlAttribute]
        public byte ClockTemplate { get; set; }

        [XmlAttribute]
        public bool DayMonthStartFromOne { get; set; }

        /// <summary>
        /// Protected rather than private so ClkFrmTime can chain to it.
        /// </summary>
        protected ClkFrmDateTime()
        {
        }

        public ClkFrmDateTime(int size, byte clockTemplate, bool isBcd = false, bool oneStart = false)
        {
            this.Size = size;
            this.IsBcd = isBcd;
            this.ClockTemplate = clockTemplate;
            this.DayMonthStartFromOne = oneStart;
        }

        /// <summary>
        /// Passes every field back through the public constructor.
        /// </summary>
        public override object Clone()
        {
            return new ClkFrmDateTime(this.Size, this.ClockTemplate, this.IsBcd, this.DayMonthStartFromOne);
        }

        public override string ToString()
        {
            return "CLK_frm_DateTime";
        }
    }
}
