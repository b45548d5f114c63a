/*
 * Replace-communication view; MainCommunication binds it to the shared MainViewModel.
 */
using System.Windows.Controls;

namespace MxCommunicationRS.Views
{
	/// <summary>
	/// ReplaceView.xaml
	/// </summary>
	public partial class ReplaceView : UserControl
	{
		public ReplaceView()
		{
			InitializeComponent();
		}
	}
}
