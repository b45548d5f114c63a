using System.Windows.Controls;

namespace MxCommunicationTcp.Views
{
    /// <summary>
    /// Address of the device to find; DataContext is the FindDeviceViewModel set by MainCommunication.
    /// </summary>
    public partial class FindDeviceView : UserControl
    {
        public FindDeviceView()
        {
            InitializeComponent();
        }
    }
}
