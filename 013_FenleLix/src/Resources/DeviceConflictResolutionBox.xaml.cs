using System.Windows.Controls;

namespace FenleLix.ResourceControls
{
  /// <summary>
  /// Логика взаимодействия для DeviceConflictResolutionBox.xaml
  /// </summary>
  public partial class DeviceConflictResolutionBox : UserControl
  {
    /// <summary>
    /// Control whose content is defined in its XAML; holds no logic.
    /// </summary>
    public DeviceConflictResolutionBox()
    {
      InitializeComponent();
    }
  }
}
