// Test-only: the WPF types that appear in the signatures of the plug-ins' logic (019's context
// command, 029's menu entries and converters). Under Mono no WPF assembly loads, so the tests
// compile that logic from its sources against these empty declarations; nothing here draws.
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
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Controls
{
    internal static class NamespaceOfConverterUsings
    {
    }
}
