/*
 * Static accessor for the user-scoped WatchDelay setting, where each assignment saves the settings
 * immediately.
 */
using WatchCommonAccessLibrary.Properties;

namespace WatchCommonAccessLibrary
{
    public static class WatchDelayWrapper
    {
        public static string Value { get => Settings.Default.WatchDelay; set { Settings.Default.WatchDelay = value; Settings.Default.Save(); } }
    }
}
