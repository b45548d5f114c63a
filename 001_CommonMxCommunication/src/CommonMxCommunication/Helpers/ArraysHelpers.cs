/*
 * Converts raw bytes into a marshalled struct, and hex text into bytes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CommonMxCommunication.Helpers
{
	public static class ArraysHelpers
	{
		public static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
		{
			// Pinning stops the garbage collector from moving the array while PtrToStructure reads
			// from its address.
			var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			var stuff = (T)Marshal.PtrToStructure(
				handle.AddrOfPinnedObject(), typeof(T));
			handle.Free();
			return stuff;
		}

		public static byte[] StringToByteArray(string hex)
		{
			// Each even index starts a two-digit hex pair, so "0AFF" gives 0x0A, 0xFF; an odd
			// length makes the last Substring throw.
			var result = Enumerable.Range(0, hex.Length)
				.Where(x => x % 2 == 0)
				.Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
				.ToArray();
			return result;
		}
	}
}
