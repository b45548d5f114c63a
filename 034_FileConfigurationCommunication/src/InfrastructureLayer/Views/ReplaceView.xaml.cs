/*
 * Code-behind of a WPF control that MainCommunication creates with itself as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using CommonFileConfigurationCommunication.ViewModels;

namespace FileConfigurationCommunication.InfrastructureLayer.Views
{
    /// <summary>
    /// Interaction logic for ReplaceView.xaml
    /// </summary>
    public partial class ReplaceView : UserControl
    {
        public ReplaceView()
        {
            // Without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
