/*
 * Code-behind for the sniffer user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for SnifferView.xaml
    /// </summary>
    public partial class SnifferView : UserControl
    {
        #region Constructors

        public SnifferView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
