using System.Text;

namespace Jalmenex.Common.Tools.Extensions
{
    public static class JoinedEnumerable
    {
        /// <summary>
        /// Replaces every occurrence of each of the given characters with the given string.
        /// </summary>
        public static string ReplaceAll(this string value, char[] chars, string with)
        {
            var result = new StringBuilder(value);
            foreach (var c in chars)
            {
                result.Replace(c.ToString(), with);
            }
            return result.ToString();
        }
    }
}
