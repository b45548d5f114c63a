using System.Windows.Input;
using System.Windows.Media;
using PluginsCommonAccessLibrary;

namespace FenleLix.Frameworks.UserInterface
{
    /// <summary>
    /// A separator in a tree node's context menu: an item with no command, icon or key, which the
    /// menu's template selector shows as a line.
    /// </summary>
    public class SeparatorTreeContext : IContextCommand
    {
        public SeparatorTreeContext(string name)
        {
            Title = name;
        }

        public string Title { get; }
        public string Tooltip => null;
        public ICommand Command => null;
        public ImageSource Icon => null;
        public KeyGesture KeyGesture => null;
    }
}
