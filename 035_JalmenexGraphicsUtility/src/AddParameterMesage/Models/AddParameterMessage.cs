/*
 * Carries one device and one parameter description together under the Parameter message type, so
 * both serialize into a single add-parameter message.
 */
namespace Jalmenex.GraphicsUtility.AddParameterMesage.Models
{
    public class AddParameterMessage : ConfigurerMessageBase
    {
        public AddParameterMessage(DeviceMessage deviceMessage, ParameterMessage parameterMessage)
            : base(ConfigurerMessageType.Parameter)
        {
            this.DeviceMessage = deviceMessage;
            this.ParameterMessage = parameterMessage;
        }

        public DeviceMessage DeviceMessage { get; set; }

        public ParameterMessage ParameterMessage { get; set; }
    }
}
