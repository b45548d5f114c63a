/*
 * Message telling the receiver to close a chart, optionally asking for confirmation first.
 */
namespace Jalmenex.GraphicsUtility.CloseChartMessage
{
    public class CloseChartMessage : ConfigurerMessageBase
    {
        public CloseChartMessage(bool confirmationRequired = false)
            : base(ConfigurerMessageType.CloseChart)
        {
            this.ConfirmationRequired = confirmationRequired;
        }

        public bool ConfirmationRequired { get; }
    }
}
