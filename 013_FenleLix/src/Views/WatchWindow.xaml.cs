using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace FenleLix.Views
{
	/// <summary> Логика взаимодействия для WatchWindow.xaml </summary>
	public partial class WatchWindow
	{
		public WatchWindow(ContentControl watchView)
		{
			// Content is set before InitializeComponent, so the XAML declares no content of its
			// own and the supplied view is kept.
			Content = watchView;
			InitializeComponent();
		}

		// Выравнивание по правому краю
		private void WatchWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			// WorkArea excludes the taskbar, so the window's right edge meets the usable screen
			// edge, not the physical one.
			var workArea = SystemParameters.WorkArea;
			Left = workArea.Right - Width;
		}
	}
}
