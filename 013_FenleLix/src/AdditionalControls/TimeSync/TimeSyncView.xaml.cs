/*
 * Code-behind for a DevExpress DXWindow; its constructor only loads the layout defined in the
 * matching XAML through InitializeComponent.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FenleLix.AdditionalControls.TimeSync
{
    /// <summary>
    /// Interaction logic for TimeSyncView.xaml
    /// </summary>
    public partial class TimeSyncView : DXWindow
    {
        public TimeSyncView()
        {
            InitializeComponent();
        }
    }
}
