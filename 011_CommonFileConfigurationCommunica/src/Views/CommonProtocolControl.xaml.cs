using System.Windows.Controls;

namespace CommonFileConfigurationCommunication.Views
{
    /// <summary>
    /// Common settings panel of a file-configured protocol; its data context is a
    /// CommonProtocolViewModel.
    /// </summary>
    public partial class CommonProtocolControl : UserControl
    {
        public CommonProtocolControl()
        {
            InitializeComponent();
        }
    }
}
