// Stand-in for the further WPF types that the configurer's own classes (013) and its tree and watch
// plug-ins (029, 043) derive from, override or implement, so that their assemblies' types load
// under Mono for the configurer's MEF catalogue, as the protocol plug-ins' do with Controls.cs.
// Empty: no window, application, template or converter is run here. DependencyObject comes from
// Mono's own WindowsBase.
using System.Globalization;

namespace System.Windows
{
    public class Application
    {
        /// <summary>No XAML is loaded: a view stays empty.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }

        protected virtual void OnStartup(StartupEventArgs e)
        {
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class FrameworkElement : DependencyObject
    {
        public object DataContext { get; set; }

        /// <summary>No XAML is loaded, so no resource is found.</summary>
        public object FindResource(object resourceKey) => throw new ResourceReferenceKeyNotFoundException();

        public object TryFindResource(object resourceKey) => null;
    }

    public class ResourceReferenceKeyNotFoundException : InvalidOperationException
    {
    }

    public class DataTemplate
    {
    }

    public class FrameworkContentElement : DependencyObject
    {
    }

    public class Window : Controls.ContentControl
    {
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ComboBox : FrameworkElement
    {
    }

    public class ListBox : FrameworkElement
    {
    }

    public class Panel : FrameworkElement
    {
    }

    public class Grid : Panel
    {
    }

    public class Calendar : Control
    {
    }

    public class DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
