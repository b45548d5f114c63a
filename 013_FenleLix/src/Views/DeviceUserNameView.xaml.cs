using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for DeviceUserNameView.xaml
    /// </summary>
    public partial class DeviceUserNameView : UserControl
    {
        /// <summary>
        /// View for the device user name, shown through DeviceUserNameService.
        /// </summary>
        public DeviceUserNameView()
        {
            InitializeComponent();
        }
    }
}
