// Stand-in for the WPF types that the configurer's main view model (013) keeps in its fields or
// subscribes with, and the event arguments of its views' handlers, so that the classes load for
// MEF and the view model's constructor runs under Mono. Empty: no window is shown or resized.
namespace System.Windows
{
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class ScrollChangedEventArgs : RoutedEventArgs
    {
    }
}
