using System.Windows.Controls;


namespace FenleLix.ResourceControls
{
  /// <summary>
  /// Логика взаимодействия для DevicePasswordBox.xaml
  /// </summary>
  public partial class DevicePasswordBox : UserControl
  {
    /// <summary>
    /// Control whose content is defined in its XAML; holds no logic.
    /// </summary>
    public DevicePasswordBox()
    {
      InitializeComponent();
    }
  }
}
