/*
 * Start request whose Date is the local clock time taken when the model is constructed.
 */
using System;

namespace Jalmenex.GraphicsUtility.Models
{
    public class InitialChartModel : GraphicsCommunicationModelBase
    {
        public InitialChartModel() : base(ConfigurerMessageType.Start)
        {
            Date = DateTime.Now;
        }
        public DateTime Date { get; }
    }
}
