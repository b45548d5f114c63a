namespace Jalmenex.UI.Framework.Messages
{
    /// <summary>
    /// Tells that the control that sent it is closing.
    /// </summary>
    public class ControlClosingMessage
    {
    }
}
