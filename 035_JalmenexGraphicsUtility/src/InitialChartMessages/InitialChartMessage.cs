/*
 * Chart start message tagged Start, carrying the date that its resolver copies from an
 * InitialChartModel.
 */
using System;

namespace Jalmenex.GraphicsUtility.InitialChartMessages
{
    public class InitialChartMessage : ConfigurerMessageBase
    {
        public InitialChartMessage(DateTime date) : base(ConfigurerMessageType.Start)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }
}
