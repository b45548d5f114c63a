using System.Collections.ObjectModel;

namespace FenleLix.ViewModels.RibbonViewModels
{
    /// <summary>
    /// Ribbon category: the pages shown under one caption.
    /// </summary>
    public class CategoryViewModel
    {
        public CategoryViewModel(ObservableCollection<PageViewModel> pages, string caption)
        {
            Pages = pages;
            Caption = caption;
        }

        public ObservableCollection<PageViewModel> Pages { get; }
        public string Caption { get; }
    }
}
