using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Mvvm;

namespace TreeViewModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// One entry of a row's context menu; an entry with no command, glyph or key gesture is shown
    /// as a separator.
    /// </summary>
    public class ContextMenuViewModel
    {
        public ContextMenuViewModel(string title, string tooltip)
        {
            Title = title;
            Tooltip = tooltip;
        }

        public ContextMenuViewModel(string title, string tooltip, DelegateCommand command, ImageSource icon, KeyGesture keyGesture)
            : this(title, tooltip)
        {
            Command = command;
            Glyph = icon;
            KeyGesture = keyGesture;
        }

        public string Title { get; }
        public string Tooltip { get; }
        public DelegateCommand Command { get; }
        public ImageSource Glyph { get; }
        public KeyGesture KeyGesture { get; }
    }
}
