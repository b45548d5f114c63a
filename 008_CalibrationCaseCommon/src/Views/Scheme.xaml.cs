using System.Windows.Controls;

namespace CalibrationCaseCommon.Views
{
    /// <summary>
    /// Interaction logic for Scheme.xaml
    /// </summary>
    public partial class Scheme
    {
        public Scheme()
        {
            // Loads the markup, which declares no content of its own.
            InitializeComponent();
        }
    }
}
