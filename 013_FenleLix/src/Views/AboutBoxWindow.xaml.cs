using DevExpress.Xpf.Core;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for AboutBoxWindow.xaml
    /// </summary>
    public partial class AboutBoxWindow
    {
        /// <summary>
        /// About dialog; its content is defined in XAML.
        /// </summary>
        public AboutBoxWindow()
        {
            InitializeComponent();
        }
    }
}
