using System.Windows;
using System.Windows.Controls;

namespace FenleLix.Views.AddDevicesViews
{
	/// <summary> Логика взаимодействия для ReplaceCommunicationView.xaml </summary>
	public partial class ReplaceCommunicationView
	{
		/// <summary>
		/// Only loads the XAML; MainContent is filled through bindings.
		/// </summary>
		public ReplaceCommunicationView()
		{
			InitializeComponent();
		}
	}
}
