/*
 * Immutable message pairing an address string with an online flag, both stored exactly as passed.
 */
namespace FenleLix.Messages
{
    internal class DeviceOnlineStatusChangeMessage
    {
        public DeviceOnlineStatusChangeMessage(string address, bool isOnline)
        {
            Address = address;
            IsOnline = isOnline;
        }

        public bool IsOnline { get; }
        public string Address { get; }
    }
}
