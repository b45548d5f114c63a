using System.Windows;
using System.Windows.Controls;

namespace OfflineCommunication.InfrastructureLayer.Details.Views
{
	/// <summary>
	/// Interaction logic for CommonView.xaml
	/// </summary>
	public partial class CommonView : UserControl
	{
		/// <summary>
		/// Loads the XAML markup; without it the view stays empty.
		/// </summary>
		public CommonView()
		{
			this.InitializeComponent();
		}
	}
}
