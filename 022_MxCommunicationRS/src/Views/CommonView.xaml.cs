using System.Windows.Controls;

namespace MxCommunicationRS.Views
{
	/// <summary>
	/// Логика взаимодействия для CommonView.xaml
	/// </summary>
	public partial class CommonView : UserControl
	{
		/// <summary>
		/// MainCommunication.CommonProtocolView creates this view and binds it to MainViewModel.
		/// </summary>
		public CommonView()
		{
			InitializeComponent();
		}
	}
}
