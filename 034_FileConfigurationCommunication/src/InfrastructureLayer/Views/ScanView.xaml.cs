using System.Windows;
using System.Windows.Controls;

namespace FileConfigurationCommunication.InfrastructureLayer.Views
{
    /// <summary>
    /// Содержимое вкладки "Scan" (Сканирование) ("Поиск устройств")
    /// </summary>
    public partial class ScanView : UserControl
    {
        /// <summary>
        /// The data context is the scan network view model assigned by MainCommunication.
        /// </summary>
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
