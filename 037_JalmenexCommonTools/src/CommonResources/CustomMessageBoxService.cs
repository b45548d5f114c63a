using System.Windows.Media;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace Jalmenex.Common.CommonResources.CustomMessageBox
{
    public interface ICustomMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult, ImageSource image);
    }

    /// <summary>
    /// Message box service a view declares for its view model. The standard message box shows the
    /// icon for the kind of message; the image is not shown.
    /// </summary>
    public class CustomMessageBoxService : MessageBoxService, ICustomMessageBoxService
    {
        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult, ImageSource image)
        {
            return Show(messageBoxText, caption, button, icon, defaultResult);
        }
    }
}
