/*
 * Shows a fixed error message in the search area; its CancelSearch does nothing because no search
 * is running.
 */
using Jalmenex.UI.Framework.ViewModels;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    public class ErrorViewModel : ViewModelBase, ICancellableSearch
    {
        public string ErrorText { get; private set; }

        public void CancelSearch()
        {
        }

        public ErrorViewModel(string errorText)
        {
            ErrorText = errorText;
        }
    }
}
