using System.Windows.Controls;

namespace MxCommunicationTcp.Views
{
    /// <summary>
    /// Scan range; DataContext is the ScanNetworkViewModel set by MainCommunication.
    /// </summary>
    public partial class ScanNetworkView : UserControl
    {
        public ScanNetworkView()
        {
            InitializeComponent();
        }
    }
}
