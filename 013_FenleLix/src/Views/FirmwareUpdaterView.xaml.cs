using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for FirmwareUpdaterView.xaml
    /// </summary>
    public partial class FirmwareUpdaterView : UserControl
    {
        /// <summary>
        /// Firmware update view, shown through FirmwareUpdateDialogService.
        /// </summary>
        public FirmwareUpdaterView()
        {
            InitializeComponent();
        }
    }
}
