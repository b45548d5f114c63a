using System.Windows;

namespace Jalmenex.UI.Framework.AttachedProperties.ResizeAttached
{
    /// <summary>
    /// An element that sets WindowResizeHandle to true forwards its SizeChanged to the one static
    /// ApplicationResize event.
    /// </summary>
    public sealed class ResizeAttached
    {
        /// <summary>
        /// Defaults to false, so only elements that set it to true take part.
        /// </summary>
        public static readonly DependencyProperty WindowResizeHandleProperty =
            DependencyProperty.RegisterAttached("WindowResizeHandle",
                                                typeof(bool),
                                                typeof(ResizeAttached),
                                                new PropertyMetadata(false, WindowResizeHandleChanged));

        public static bool GetWindowResizeHandle(DependencyObject obj)
        {
            return (bool)obj.GetValue(WindowResizeHandleProperty);
        }

        public static void SetWindowResizeHandle(DependencyObject obj, bool value)
        {
            obj.SetValue(WindowResizeHandleProperty, value);
        }

        public static event SizeChangedEventHandler ApplicationResize;

        private static void WindowResizeHandleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            // On anything that is not a FrameworkElement the property has no effect.
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // The callback runs only on a real change, so setting true again does not add a
                // second handler.
                element.SizeChanged += OnSizeChanged;
            }
            else
            {
                element.SizeChanged -= OnSizeChanged;
            }
        }

        private static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The sender is the resized element, and e carries its previous and new size.
            ApplicationResize?.Invoke(sender, e);
        }
    }
}
