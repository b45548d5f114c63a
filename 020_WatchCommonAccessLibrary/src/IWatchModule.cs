/*
 * Factory contract whose single method returns an IWatch instance.
 */
namespace WatchCommonAccessLibrary
{
    public interface IWatchModule
    {
        IWatch CreateNewWatch();
    }
}
