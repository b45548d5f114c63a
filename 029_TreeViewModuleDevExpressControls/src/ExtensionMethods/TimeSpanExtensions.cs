using System;

namespace TreeViewModule.DevExpressControls.ExtensionMethods
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// "h:m:s", the form TimeSpanConverter reads back; hours run past 24.
        /// </summary>
        public static string ToConfigString(this TimeSpan timeSpan)
        {
            return $"{(int)timeSpan.TotalHours}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }
    }
}
