/*
 * Helpers for reading member names, naming the calling method, spotting device names and parsing
 * loose version text into a Version.
 */
using System;
using System.Linq.Expressions;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Jalmenex.Configuration
{
    public static class ExtensionsClass
    {
        public static String GetPropertyName<T>(this Object o, Expression<Func<T>> action)
        {
            return GetPropertyName<T>(action);
        }
        /// <summary>
        /// The lambda body must be a member access: () =&gt; Count gives "Count", and any other
        /// body throws InvalidCastException.
        /// </summary>
        public static String GetPropertyName<T>(Expression<Func<T>> action) => ((MemberExpression)action.Body).Member.Name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetCurrentMethodName()
        {
            try
            {
                StackTrace st = new StackTrace();
                // NoInlining keeps this method as frame 0, so frame 1 is its caller.
                StackFrame sf = st.GetFrame(1);
                return sf.GetMethod().Name;
            }
            catch
            {
                return "Error";
            }
        }

        /// <summary>
        /// Each bracket holds a Cyrillic and a Latin look-alike letter, so a name typed in either
        /// alphabet matches, anywhere in the string.
        /// </summary>
        public static Boolean IsTrmDeviceName(this String deviceName) => Regex.IsMatch(deviceName.ToUpper(), @"[ТT][РP][МM]");

        public static Version NormalizeFirmwareVersion(this string version)
        {
            // The first match wins and extra parts are dropped, so "1.2.3.4.5" gives 1.2.3.4.
            Regex regex = new Regex(@"\d+(\.\d+){0,3}");
            Match match = regex.Match(version);
            if (match.Success)
            {
                string value = match.Value;
                // Version needs at least two parts, so "v7" becomes "7.0"; text that still fails
                // to parse falls through to the exception.
                if (Int32.TryParse(value, out _))
                {
                    value += ".0";
                }
                if (Version.TryParse(value, out var res))
                {
                    return res;
                }
            }
            throw new ArgumentException("Некорректный формат версии: " + version);
        }
    }
}
