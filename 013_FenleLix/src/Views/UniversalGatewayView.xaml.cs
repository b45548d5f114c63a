/*
 * Code-behind for the universal gateway user control; the constructor only loads the layout
 * defined in XAML.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace FenleLix.Views
{
    /// <summary>
    /// Логика взаимодействия для UniversalGatewayView.xaml
    /// </summary>
    public partial class UniversalGatewayView : UserControl
    {
        public UniversalGatewayView()
        {
            InitializeComponent();
        }
    }
}
