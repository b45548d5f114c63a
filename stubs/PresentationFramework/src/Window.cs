// More of WPF's PresentationFramework for test runs under Mono (see Controls.cs): the window types
// that the configurer's main view model names in its fields and members. Nothing is shown.
namespace System.Windows
{
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    public class Window : Controls.ContentControl
    {
    }

    public class SizeChangedEventArgs : EventArgs
    {
        public object Source { get; set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}
