using System.Windows;
using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for CopyValuesView.xaml
    /// </summary>
    public partial class CopyValuesView : UserControl
    {
        /// <summary>
        /// Copy values view; the grid and its bindings are defined in XAML.
        /// </summary>
        public CopyValuesView()
        {
            InitializeComponent();
        }
    }
}
