// Stand-in for WPF's PresentationCore at test run time under Mono, which ships no WPF: the
// PresentationCore types that the configurer (013), its plug-ins and the DevExpress stand-in refer
// to, empty, so that their types load for the configurer's MEF catalogue. Nothing here is shown or
// run; DependencyObject and Freezable come from Mono's own WindowsBase.
namespace System.Windows
{
    public static class Clipboard {}
    public class ContentElement : System.Windows.DependencyObject {}
    public static class EventManager {}
    public class FreezableCollection<T> : System.Windows.Freezable { protected override System.Windows.Freezable CreateInstanceCore() => null; }
    public class RoutedEvent {}
    public class RoutedEventArgs : System.EventArgs {}
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public enum RoutingStrategy { }
    public enum SizeToContent { }
    public class UIElement : System.Windows.DependencyObject {}
    public class UIPropertyMetadata {}
    public enum Visibility { }
}

namespace System.Windows.Input
{
    public class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }
    public class Cursor {}
    public static class Cursors {}
    public class KeyEventArgs {}
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public class KeyGesture {}
    public static class Keyboard {}
    public static class Mouse {}
    public class MouseButtonEventArgs {}
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public class Brush {}
    public struct Color { }
    public class Colors {}
    public class ImageSource {}
    public class SolidColorBrush : System.Windows.Media.Brush {}
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { }
    public class BitmapImage {}
}

