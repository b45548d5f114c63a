/*
 * Code-behind of a WPF control; callers assign its DataContext after construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileConfigurationCommunication.InfrastructureLayer.Views
{
    /// <summary>
    /// Interaction logic for FindView.xaml
    /// </summary>
    public partial class FindView : UserControl
    {
        public FindView()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
