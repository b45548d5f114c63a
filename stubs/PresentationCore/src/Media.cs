// Stand-in for WPF's PresentationCore at test run time under Mono, which ships no WPF: the types
// that the configurer's classes (013) and its plug-ins name in their members (a button's image,
// visibility, key gesture, event arguments) and the command manager its commands subscribe to, so
// that their classes load for MEF and their logic runs. Empty: nothing is drawn or routed.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Input
{
    public class KeyGesture
    {
    }

    public class KeyEventArgs : RoutedEventArgs
    {
    }

    /// <summary>Nothing suggests a requery here: commands notify through RaiseCanExecuteChanged.</summary>
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested
        {
            add { }
            remove { }
        }
    }
}
