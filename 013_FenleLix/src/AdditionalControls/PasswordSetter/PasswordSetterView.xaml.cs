/*
 * DevExpress window code-behind that, once the window has loaded, puts keyboard focus on the
 * old-password box when it is visible and otherwise on the new-password box.
 */
using DevExpress.Xpf.Core;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    public partial class PasswordSetterView : DXWindow
    {
        public PasswordSetterView()
        {
            InitializeComponent();
        }

        private void PasswordSetterView_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OldPasswordBox.Visibility == System.Windows.Visibility.Visible)
            {
                OldPasswordBox.Focus();
            }
            else
            {
                NewPasswordBox.Focus();
            }
        }
    }
}
