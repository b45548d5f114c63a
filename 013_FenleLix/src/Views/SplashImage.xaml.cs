using System.Windows;

namespace FenleLix.Views
{
    /// <summary>
    /// Logica interna para SplashImage.xaml
    /// </summary>
    public partial class SplashImage : Window
    {
        #region Constructors

        /// <summary>
        /// Splash window, created and shown on its own thread by App.
        /// </summary>
        public SplashImage()
        {
            InitializeComponent();
        }
        #endregion
    }
}
