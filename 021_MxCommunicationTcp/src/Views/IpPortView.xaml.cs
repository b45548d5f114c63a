using System.Windows.Controls;

namespace MxCommunicationTcp.Views
{
    /// <summary>
    /// TCP port; DataContext is the PortViewModel set by MainCommunication.
    /// </summary>
    public partial class IpPortView : UserControl
    {
        public IpPortView()
        {
            InitializeComponent();
        }
    }
}
