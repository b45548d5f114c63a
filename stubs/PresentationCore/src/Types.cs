// Stand-in for WPF's PresentationCore at test run time under Mono, which ships no WPF: the
// PresentationCore types that the configurer (013), its plug-ins and the DevExpress stand-in refer
// to, so that their types load for the configurer's MEF catalogue and its view models run. Nothing
// here is shown; DependencyObject and Freezable come from Mono's own WindowsBase.
namespace System.Windows
{
    public static class Clipboard {}
    public class ContentElement : System.Windows.DependencyObject {}
    public static class EventManager
    {
        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType) => new RoutedEvent();
    }
    public class FreezableCollection<T> : System.Windows.Freezable { protected override System.Windows.Freezable CreateInstanceCore() => null; }
    public class RoutedEvent {}
    public class RoutedEventArgs : System.EventArgs
    {
        public RoutedEventArgs() {}
        public RoutedEventArgs(RoutedEvent routedEvent) => RoutedEvent = routedEvent;
        public RoutedEventArgs(RoutedEvent routedEvent, object source) : this(routedEvent) => Source = source;
        public RoutedEvent RoutedEvent { get; set; }
        public object Source { get; set; }
    }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public enum RoutingStrategy { }
    public enum SizeToContent { }
    // Routed events reach the handlers added on the element itself: there is no element tree.
    public class UIElement : System.Windows.DependencyObject
    {
        private readonly System.Collections.Generic.List<System.Tuple<RoutedEvent, Delegate>> _handlers = new System.Collections.Generic.List<System.Tuple<RoutedEvent, Delegate>>();
        public void AddHandler(RoutedEvent routedEvent, Delegate handler) => _handlers.Add(System.Tuple.Create(routedEvent, handler));
        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler) => _handlers.Remove(System.Tuple.Create(routedEvent, handler));
        public void RaiseEvent(RoutedEventArgs e)
        {
            foreach (var handler in _handlers.FindAll(h => h.Item1 == e.RoutedEvent))
                handler.Item2.DynamicInvoke(this, e);
        }
    }
    public class UIPropertyMetadata : System.Windows.PropertyMetadata
    {
        public UIPropertyMetadata() {}
        public UIPropertyMetadata(object defaultValue) : base(defaultValue) {}
        public UIPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : base(defaultValue, propertyChangedCallback) {}
    }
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
    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor();
        public static Cursor Wait { get; } = new Cursor();
    }
    public class KeyEventArgs {}
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public class KeyGesture
    {
        public KeyGesture(Key key) : this(key, ModifierKeys.None) {}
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
    public static class Keyboard {}
    // There is no pointer to shape: setting its shape is accepted.
    public static class Mouse { public static bool SetCursor(Cursor cursor) => true; }
    public class MouseButtonEventArgs {}
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public class Brush {}
    public struct Color { }
    public class Colors {}
    public abstract class ImageSource : System.Windows.Freezable {}
    public class SolidColorBrush : System.Windows.Media.Brush {}
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { }
    // Keeps the stream it is given; nothing is decoded, and there is nothing to freeze (Mono's
    // Freezable.Freeze is not implemented).
    public class BitmapImage : System.Windows.Media.ImageSource
    {
        protected override System.Windows.Freezable CreateInstanceCore() => new BitmapImage();
        protected override bool FreezeCore(bool isChecking) => false;
        public BitmapCacheOption CacheOption { get; set; }
        public System.IO.Stream StreamSource { get; set; }
        public void BeginInit() {}
        public void EndInit() {}
    }
}

