// Stand-in for DevExpress.Xpf.Bars: tool bar items as plain content elements.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
    public interface IBarItem { }

    public enum BarItemDisplayMode { Default, Content, ContentAndGlyph }

    public class BarItem : FrameworkContentElement, IBarItem
    {
        public object Content { get; set; }
        public ImageSource Glyph { get; set; }
        public ICommand Command { get; set; }
        public BarItemDisplayMode BarItemDisplayMode { get; set; }
    }

    public class BarButtonItem : BarItem { }

    public class BarItemSeparator : FrameworkContentElement, IBarItem { }

    [ContentProperty("Items")]
    public class ToolBarControl : Control
    {
        public ObservableCollection<IBarItem> Items { get; } = new ObservableCollection<IBarItem>();

        public object ItemsSource { get; set; }
    }
}
