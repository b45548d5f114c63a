using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for DeviceCommunicationView.xaml
    /// </summary>
    public partial class DeviceCommunicationView : UserControl
    {
        /// <summary>
        /// Device communication view; it has no code-behind logic apart from setup.
        /// </summary>
        public DeviceCommunicationView()
        {
            InitializeComponent();
        }
    }
}
