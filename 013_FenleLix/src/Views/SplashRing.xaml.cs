using System.Windows;
using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for SplashRing.xaml
    /// </summary>
    public partial class SplashRing : Window
    {
        /// <summary>
        /// Ring-style splash window; its content is defined in XAML.
        /// </summary>
        public SplashRing()
        {
            InitializeComponent();
        }
    }
}
