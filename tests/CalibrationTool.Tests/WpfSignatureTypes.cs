// Test-only: the WPF types that appear in the case runtime's logic (008) and in the tool's UI
// helper (040), and the bitmap converter (036) that turns an icon into a WPF image. Under Mono no
// WPF assembly loads, so the tests compile that logic from its sources against these
// declarations; nothing here draws.
namespace System.Windows
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}

namespace System.Windows.Media
{
    public class ImageSource
    {
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        D0,
        D9,
        NumPad0,
        NumPad9
    }

    public class KeyEventArgs : EventArgs
    {
        public Key Key { get; set; }
    }

    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }

        public static void UpdateCursor()
        {
        }
    }

    public static class CommandManager
    {
        public static void InvalidateRequerySuggested()
        {
        }
    }
}

namespace Jalmenex.UI.Framework.Converters
{
    public class BitmapToImageSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => new System.Windows.Media.ImageSource();

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
    }
}
