/*
 * Wraps raw descriptor bytes; the debugger shows them decoded with code page 1251.
 */
#region

using System.Diagnostics;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	[DebuggerDisplay("{System.Text.Encoding.GetEncoding(1251).GetString(Data)}")]
	public struct NodeDescriptor
	{
		public byte[] Data { get; private set; }

		public NodeDescriptor(byte[] data) : this()
		{
			Data = data;
		}
	}
}
