using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for FirmwareDownloaderView.xaml
    /// </summary>
    public partial class FirmwareDownloaderView : UserControl
    {
        /// <summary>
        /// Firmware download view, shown through FirmwareDownloadDialogService.
        /// </summary>
        public FirmwareDownloaderView()
        {
            InitializeComponent();
        }
    }
}
