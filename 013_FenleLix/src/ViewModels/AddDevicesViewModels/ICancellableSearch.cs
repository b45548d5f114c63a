/*
 * Contract that lets a caller cancel a search in progress.
 */
namespace FenleLix.ViewModels.AddDevicesViewModels
{
    public interface ICancellableSearch
    {
        void CancelSearch();
    }
}
