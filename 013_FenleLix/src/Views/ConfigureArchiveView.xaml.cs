/*
 * Code-behind for a user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using FenleLix.ViewModels;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for ConfigureArchiveView.xaml
    /// </summary>
    public partial class ConfigureArchiveView : UserControl
    {
        public ConfigureArchiveView()
        {
            InitializeComponent();
        }
    }
}
