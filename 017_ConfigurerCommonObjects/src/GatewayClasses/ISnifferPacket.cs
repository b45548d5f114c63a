/*
 * A sniffed packet that exposes its header and its full raw bytes.
 */
namespace Configurer.CommonObjects.GatewayClasses
{
    public interface ISnifferPacket
    {
        ISnifferHeaderPacket Header { get; }
        byte[] GetBytes();
    }
}
