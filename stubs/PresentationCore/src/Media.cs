// Stand-in for WPF's PresentationCore at test run time under Mono, which ships no WPF: the types
// that the configurer's classes (013) and its plug-ins name in their members (a button's image and its bitmap,
// visibility, key gesture, event arguments, pointer shape) and the command manager its commands subscribe to, so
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
    public abstract class ImageSource : Freezable
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        Default,
        OnDemand,
        OnLoad,
        None
    }

    /// <summary>Keeps the stream it is given; nothing is decoded, and there is nothing to freeze.</summary>
    public class BitmapImage : ImageSource
    {
        protected override Freezable CreateInstanceCore() => new BitmapImage();

        protected override bool FreezeCore(bool isChecking) => false;

        public BitmapCacheOption CacheOption { get; set; }

        public IO.Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace System.Windows.Input
{
    public class KeyGesture
    {
        public KeyGesture(Key key) : this(key, ModifierKeys.None)
        {
        }

        public KeyGesture(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
            DisplayString = modifiers == ModifierKeys.None ? key.ToString() : modifiers + "+" + key;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public string DisplayString { get; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
    }

    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor();
        public static Cursor Wait { get; } = new Cursor();
    }

    /// <summary>The pointer is not shown: setting its shape is accepted.</summary>
    public static class Mouse
    {
        public static bool SetCursor(Cursor cursor) => true;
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
