using System.Windows.Controls;

namespace MxCommunicationHdd.Views
{
    /// <summary>
    /// Логика взаимодействия для FindDeviceView.xaml
    /// </summary>
    public partial class FindDeviceView : UserControl
    {
        /// <summary>
        /// DataContext is set by MainCommunication, not here.
        /// </summary>
        public FindDeviceView()
        {
            InitializeComponent();
        }
    }
}
