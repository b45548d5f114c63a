using System.Windows;

namespace Jalmenex.Common.Tools.WPFControls.WPFMessageBox
{
    /// <summary>
    /// Message box that shows the details, such as an exception's stack trace, under the message.
    /// </summary>
    public static class WPFMessageBox
    {
        public static MessageBoxResult Show(string message, string caption, string details, MessageBoxButton button, MessageBoxImage image)
        {
            var text = string.IsNullOrEmpty(details) ? message : message + "\n\n" + details;
            return MessageBox.Show(text, caption, button, image);
        }
    }
}
