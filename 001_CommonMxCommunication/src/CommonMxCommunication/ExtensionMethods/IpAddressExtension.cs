using System.Linq;

namespace CommonMxCommunication.ExtensionMethods
{
    public static class IpAddressExtension
    {
        public static string TrimLeadingZero(this string value)
        {
            var arr = value.Split('.');
            arr = arr.Select(s =>
                {
                    var trimmed = s.TrimStart('0');
                    // An all-zero segment such as "000" collapses to "0", while an empty segment
                    // stays empty.
                    return s.Length == 1 ? s : (trimmed.Length == 0 && s.Length > 0 ? "0" : trimmed);
                }).ToArray();
            return string.Join(".", arr);
        }
    }
}
