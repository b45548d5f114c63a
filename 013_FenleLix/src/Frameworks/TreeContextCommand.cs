/*
 * A context menu item whose title, tooltip, command, icon and key gesture are fixed when it is
 * built.
 */
using System.Windows.Input;
using System.Windows.Media;
using PluginsCommonAccessLibrary;

namespace FenleLix.Frameworks.ViewModels
{
    /// <summary>
    /// An item of a tree node's context menu: its title, tooltip, command, icon and key.
    /// </summary>
    public class TreeContextCommand : IContextCommand
    {
        /// <summary>
        /// The shorter form leaves the key gesture null.
        /// </summary>
        public TreeContextCommand(string title, string tooltip, ICommand command, ImageSource icon)
            : this(title, tooltip, command, icon, null)
        {
        }

        public TreeContextCommand(string title, string tooltip, ICommand command, ImageSource icon, KeyGesture keyGesture)
        {
            Title = title;
            Tooltip = tooltip;
            Command = command;
            Icon = icon;
            KeyGesture = keyGesture;
        }

        /// <summary>
        /// Getter-only, so an item cannot change after creation; a different item has to be built
        /// instead.
        /// </summary>
        public string Title { get; }
        public string Tooltip { get; }
        public ICommand Command { get; }
        public ImageSource Icon { get; }
        public KeyGesture KeyGesture { get; }
    }
}
