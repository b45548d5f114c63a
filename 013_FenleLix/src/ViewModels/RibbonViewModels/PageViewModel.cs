/*
 * Holds one ribbon page: its groups, its caption and whether it is selected. Only the selection
 * can change after construction, and the plain property raises no change notification.
 */
using System.Collections.ObjectModel;

namespace FenleLix.ViewModels.RibbonViewModels
{
    /// <summary>
    /// Ribbon page: its groups of buttons.
    /// </summary>
    public class PageViewModel
    {
        public PageViewModel(ObservableCollection<PageGroupViewModel> groups, string caption, bool isSelected)
        {
            Groups = groups;
            Caption = caption;
            IsSelected = isSelected;
        }

        public ObservableCollection<PageGroupViewModel> Groups { get; }
        public string Caption { get; }
        public bool IsSelected { get; set; }
    }
}
