/*
 * Code-behind for a user control that only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfflineCommunication.ViewModels;


namespace OfflineCommunication.Views
{
	public partial class CommonView : UserControl
	{
		public CommonView()
		{
			InitializeComponent();
		}
	}
}
