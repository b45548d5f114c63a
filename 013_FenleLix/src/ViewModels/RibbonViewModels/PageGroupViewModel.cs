using System.Collections.ObjectModel;

namespace FenleLix.ViewModels.RibbonViewModels
{
    /// <summary>
    /// Ribbon page group: the buttons shown side by side.
    /// </summary>
    public class PageGroupViewModel
    {
        public PageGroupViewModel(ObservableCollection<MenuButtonViewModel> items, string caption)
        {
            Items = items;
            Caption = caption;
        }

        public ObservableCollection<MenuButtonViewModel> Items { get; }
        public string Caption { get; }
    }
}
