using System.Windows;
using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Settings view, shown through SettingsDialogService.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
