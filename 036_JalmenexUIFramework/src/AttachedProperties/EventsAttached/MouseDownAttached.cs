/*
 * Lets XAML turn left-button press forwarding on or off for each element. Setting the attached
 * bool to true on a FrameworkElement hooks its PreviewMouseLeftButtonDown, and setting it to false
 * unhooks it. Every hooked press is relayed to one static MouseDown event. Because that event is
 * shared by all elements, subscribers receive the original sender and arguments and must check
 * sender to tell elements apart.
 */
using System.Windows;
using System.Windows.Input;

namespace Jalmenex.UI.Framework.AttachedProperties.EventsAttached
{
    public sealed class MouseDownAttached
    {
        public static readonly DependencyProperty MouseLeftButtonDownHandleProperty =
            DependencyProperty.RegisterAttached("MouseLeftButtonDownHandle",
                                                typeof(bool),
                                                typeof(MouseDownAttached),
                                                new PropertyMetadata(false, MouseDownHandleChanged));

        public static bool GetMouseLeftButtonDownHandle(DependencyObject obj)
        {
            return (bool)obj.GetValue(MouseLeftButtonDownHandleProperty);
        }
        public static void SetMouseLeftButtonDownHandle(DependencyObject obj, bool value)
        {
            obj.SetValue(MouseLeftButtonDownHandleProperty, value);
        }

        /// <summary>
        /// Targets that are not FrameworkElements are ignored. WPF runs this callback only when the
        /// value actually changes, so setting true again does not add a duplicate subscription.
        /// </summary>
        private static void MouseDownHandleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameElement = d as FrameworkElement;
            if (frameElement != null)
            {
                if (e.NewValue.GetType() != typeof(bool))
                {
                    return;
                }


                if ((bool)e.NewValue)
                {
                    frameElement.PreviewMouseLeftButtonDown += OnMouseLeftButtonDow;
                }
                else
                {
                    frameElement.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDow;
                }
            }
        }

        public static event MouseButtonEventHandler MouseDown;

        private static void OnMouseLeftButtonDow(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (MouseDown != null)
            {
                MouseDown(sender, mouseButtonEventArgs);
            }
        }
    }
}
