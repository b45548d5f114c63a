using System.Windows.Controls;

namespace FenleLix.Views
{
    /// <summary>
    /// Логика взаимодействия для UpdateFirmwareView.xaml
    /// </summary>
    public partial class UpdateFirmwareView : UserControl
    {
        /// <summary>
        /// Code-behind stays empty so the view carries no logic; all page state lives in the
        /// firmware update view models.
        /// </summary>
        public UpdateFirmwareView()
        {
            InitializeComponent();
        }
    }
}
