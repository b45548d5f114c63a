/*
 * Lists the three channel kinds: Com, TcpIp and Usb.
 */
namespace Jalmenex.CommonConfiguration
{
    public enum Channels
    {
        Com,
        TcpIp,
        Usb
    }
}
