/*
 * Code-behind for the device-search view; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace Adjustment.MxCommunicationRS.Views
{
    public partial class FindView
    {
        public FindView()
        {
            InitializeComponent();
        }
    }
}
