namespace Jalmenex.UI.Framework.Messages
{
    /// <summary>
    /// Asks the receiving control's view model to take the focus.
    /// </summary>
    public class ControlSetFocusMessage
    {
    }
}
