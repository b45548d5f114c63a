/*
 * Exposes settings computed on demand: a fixed version, three log folders under the user's roaming
 * application data, and a cached set of control characters. The log paths join Default's user
 * root, software folder and a subfolder name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Jalmenex.Configuration
{
    public static class Config
    {
        public static Version CurrentProjectVersion
        {
            get
            {
                // A new Version 1.0 instance is built on each read.
                return new Version(1, 0);
            }
        }
        public static string LoggingPath
        {
            get
            {
                return Path.Combine(Default.UserAppDataPath, Default.SoftwarePath, Default.LogDataPath);
            }
        }
        public static string SnifferLoggingPath
        {
            get
            {
                return Path.Combine(Default.UserAppDataPath, Default.SoftwarePath, Default.SnifferLogDataPath);
            }
        }
        public static string WatchLoggingPath
        {
            get
            {
                return Path.Combine(Default.UserAppDataPath, Default.SoftwarePath, Default.WatchLogDataPath);
            }
        }
        private static char[] _invalidCharachters;
        public static char[] InvalidCharachters
        {
            get
            {
                // Built once on first read; later reads return the same array instance.
                if (_invalidCharachters == null)
                {
                    List<char> lst = new List<char>();
                    for (int i = 0; i < 32; i++)
                    {
                        // Line feed (0x0A) is left out, so the array holds the other 31 codes from
                        // 0 to 31.
                        if (i != 0xA)
                        {
                            lst.Add((char)i);
                        }
                    }
                    _invalidCharachters = lst.ToArray();
                }
                return _invalidCharachters;
            }
        }
    }
}
