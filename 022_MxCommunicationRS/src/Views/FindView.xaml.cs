/*
 * Find-device view; MainCommunication binds it to MainViewModel.
 */
using System.Windows.Controls;

namespace MxCommunicationRS.Views
{
	/// <summary>
	/// FindView.xaml
	/// </summary>
	public partial class FindView : UserControl
	{
		public FindView()
		{
			InitializeComponent();
		}
	}
}
