using System.Windows.Controls;

namespace MxCommunicationTcp.Views
{
    /// <summary>
    /// New address and port of a rebound device; DataContext is the ReplaceCommunicationViewModel set by MainCommunication.
    /// </summary>
    public partial class ReplaceCommunicationView : UserControl
    {
        public ReplaceCommunicationView()
        {
            InitializeComponent();
        }
    }
}
