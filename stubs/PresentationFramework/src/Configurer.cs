// Stand-in for the further WPF types (PresentationFramework) that the configurer (013), its tree
// and watch plug-ins (029, 043) and the DevExpress stand-in name in their base classes, fields and
// member signatures, so that their types load under Mono for the configurer's MEF catalogue, as the
// protocol plug-ins' do with Controls.cs. Empty: nothing here is shown or run. The list is the set
// of PresentationFramework types those assemblies refer to.
namespace Microsoft.Win32
{
    public class CommonDialog {}
    public class FileDialog : Microsoft.Win32.CommonDialog {}
    public class OpenFileDialog : Microsoft.Win32.FileDialog {}
    public class SaveFileDialog : Microsoft.Win32.FileDialog {}
}

namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject
    {
        // As in WPF, the application's thread gets its dispatcher (Mono's DispatcherObject makes none).
        public Application() { Current = this; _ = System.Windows.Threading.Dispatcher.CurrentDispatcher; }

        public static Application Current { get; private set; }

        public static System.Reflection.Assembly ResourceAssembly { get; set; }

        // There is no message loop to end.
        public void Shutdown() { }

        protected virtual void OnStartup(StartupEventArgs e) { }

        // A view's InitializeComponent loads its markup here. No markup is read: each element the
        // markup names (a field of an element type the generated code declares) is created empty,
        // so the view's own code finds its named elements.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            foreach (var field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.IsAssembly && typeof(DependencyObject).IsAssignableFrom(field.FieldType)
                    && field.FieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
        }
    }
    public class DataTemplate {}
    public class EventSetter : System.Windows.SetterBase {}
    public class FrameworkContentElement : System.Windows.ContentElement {}
    public class FrameworkElement : System.Windows.UIElement
    {
        public object DataContext { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        // No markup is loaded, so the markup's resources are empty.
        public object FindResource(object resourceKey) => null;
        public object TryFindResource(object resourceKey) => null;
    }
    public class FrameworkPropertyMetadata : System.Windows.UIPropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags) : base(defaultValue) {}
    }
    public enum FrameworkPropertyMetadataOptions { }
    public enum HorizontalAlignment { }
    public class MessageBox {}
    public enum MessageBoxButton { }
    public enum MessageBoxImage { }
    public enum MessageBoxResult { }
    public class SetterBase {}
    public class SetterBaseCollection {}
    public class SizeChangedEventArgs : System.Windows.RoutedEventArgs {}
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
    public class StartupEventArgs : System.EventArgs {}
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
    public class Style : System.Windows.Threading.DispatcherObject {}
    public static class SystemParameters {}
    public class Window : System.Windows.Controls.ContentControl
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public WindowState WindowState { get; set; }
    }
    public enum WindowStartupLocation { }
    public enum WindowState { }
    public enum WindowStyle { }
}

namespace System.Windows.Controls
{
    public class Button : System.Windows.Controls.Primitives.ButtonBase {}
    public class Calendar : System.Windows.Controls.Control {}
    public class ComboBox : System.Windows.Controls.Primitives.Selector {}
    public class ContentPresenter : System.Windows.FrameworkElement {}
    public class Control : System.Windows.FrameworkElement {}
    public class DataGrid : System.Windows.Controls.Primitives.Selector {}
    public class DataTemplateSelector { public virtual DataTemplate SelectTemplate(object item, DependencyObject container) => null; }
    public enum Dock { }
    public class DockPanel : System.Windows.Controls.Panel {}
    public class Grid : System.Windows.Controls.Panel {}
    public class ListBox : System.Windows.Controls.Primitives.Selector {}
    public enum Orientation { }
    public class Panel : System.Windows.FrameworkElement {}
    public class ScrollChangedEventArgs : System.Windows.RoutedEventArgs {}
    public class SelectionChangedEventArgs : System.Windows.RoutedEventArgs {}
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public class StackPanel : System.Windows.Controls.Panel {}
    public class UIElementCollection {}
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : System.Windows.Controls.ContentControl {}
    public class Selector : System.Windows.Controls.Control { }
}

namespace System.Windows.Data
{
    public class Binding : System.Windows.Data.BindingBase {}
    public class BindingBase {}
    public class BindingExpressionBase {}
    public static class BindingOperations {}
    public class CollectionViewSource : System.Windows.DependencyObject {}
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector { void Connect(int connectionId, object target); }
}

