// Stand-in for WPF's PresentationCore at test run time under Mono, which ships no WPF (as
// stubs/PresentationFramework is for PresentationFramework): the types that the configurer's view
// models name in their members, so that their classes load and their logic runs. Nothing is drawn.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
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
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }
}
