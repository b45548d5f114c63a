/*
 * Code-behind for the add-devices view and the devices grid; each constructor only loads its XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;

namespace FenleLix.Views.AddDevicesViews
{
	/// <summary> Логика взаимодействия для AddDevicesView.xaml </summary>
	public partial class AddDevicesView
	{
		public AddDevicesView()
		{
			InitializeComponent();
		}
	}

	public partial class DevicesGrid
	{
		public DevicesGrid()
		{
			InitializeComponent();
		}
	}
}
