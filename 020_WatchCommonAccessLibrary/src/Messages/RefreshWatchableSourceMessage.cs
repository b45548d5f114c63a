/*
 * Message carrying a watchable source's old and new strings, both set once in the constructor and
 * read-only afterwards.
 */
namespace WatchCommonAccessLibrary.Messages
{
    public class RefreshWatchableSourceMessage
    {
        public string OldSource { get; }
        public string NewSource { get; }

        public RefreshWatchableSourceMessage(string oldSource, string newSource)
        {
            OldSource = oldSource;
            NewSource = newSource;
        }
    }

}
