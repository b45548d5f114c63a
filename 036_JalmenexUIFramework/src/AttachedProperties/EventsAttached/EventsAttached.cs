using System.ComponentModel;
using System.Windows;

namespace Jalmenex.UI.Framework.AttachedProperties.EventsAttached
{
    /// <summary>
    /// A window that sets WindowClosingHandle to true forwards its Closing to the one static
    /// ApplicationClosing event, where a handler may cancel the close.
    /// </summary>
    public sealed class EventsAttached
    {
        /// <summary>
        /// Defaults to false, so only windows that set it to true take part.
        /// </summary>
        public static readonly DependencyProperty WindowClosingHandleProperty =
            DependencyProperty.RegisterAttached("WindowClosingHandle",
                                                typeof(bool),
                                                typeof(EventsAttached),
                                                new PropertyMetadata(false, WindowClosingHandleChanged));

        public static bool GetWindowClosingHandle(DependencyObject obj)
        {
            return (bool)obj.GetValue(WindowClosingHandleProperty);
        }

        public static void SetWindowClosingHandle(DependencyObject obj, bool value)
        {
            obj.SetValue(WindowClosingHandleProperty, value);
        }

        public static event CancelEventHandler ApplicationClosing;

        private static void WindowClosingHandleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            // On anything other than a Window the property has no effect.
            if (window == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // The callback runs only when the value actually changes, so setting true twice
                // does not subscribe twice.
                window.Closing += OnWindowClosing;
            }
            else
            {
                window.Closing -= OnWindowClosing;
            }
        }

        private static void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // The sender is the closing window. A handler setting e.Cancel to true keeps it open.
            ApplicationClosing?.Invoke(sender, e);
        }
    }
}
