/*
 * Network-scan view; MainCommunication binds it to ScanNetworkViewModel.
 */
using System.Windows.Controls;

namespace MxCommunicationRS.Views
{
	/// <summary>
	/// ScanView.xaml
	/// </summary>
	public partial class ScanView : UserControl
	{
		public ScanView()
		{
			InitializeComponent();
		}
	}
}
