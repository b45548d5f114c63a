/*
 * Reverses the byte order of an array into a new array, leaving the input untouched.
 */
namespace Jalmenex.Common.HartConfigurations.Extensions
{
	public static class HartExtensions
	{
        public static byte[] Reverse(this byte[] value)
        {
            var reversedBytes = new byte[value.Length];
            for (var i = 0; i < reversedBytes.Length; i++)
            {
                // Index i moves to Length-1-i, so {1,2,3} becomes {3,2,1}. An empty array gives an
                // empty array.
                reversedBytes[reversedBytes.Length - i - 1] = value[i];
            }
            return reversedBytes;
        }
	}
}
