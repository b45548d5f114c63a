/*
 * Close request tagged CloseChart; ConfirmationRequired defaults to false when the caller passes
 * no argument.
 */
namespace Jalmenex.GraphicsUtility.Models
{
    public class CloseChartModel : GraphicsCommunicationModelBase

    {
        public bool ConfirmationRequired { get; }
        public CloseChartModel(bool confirmationRequired = false) : base(ConfigurerMessageType.CloseChart)
        {
            ConfirmationRequired = confirmationRequired;
        }
    }
}
