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
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register("Glyph", typeof(ImageSource), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public ImageSource Glyph
        {
            get => (ImageSource)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public BarItemDisplayMode BarItemDisplayMode { get; set; }
    }

    public class BarButtonItem : BarItem { }

    public class BarItemSeparator : FrameworkContentElement, IBarItem { }

    [ContentProperty("Items")]
    public class ToolBarControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ToolBarControl), new PropertyMetadata(null));

        public ObservableCollection<IBarItem> Items { get; } = new ObservableCollection<IBarItem>();

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}
