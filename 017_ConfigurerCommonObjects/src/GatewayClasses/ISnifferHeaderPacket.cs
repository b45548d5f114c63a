/*
 * The header of a sniffed packet, which can be turned into its raw bytes.
 */
namespace Configurer.CommonObjects.GatewayClasses
{
    public interface ISnifferHeaderPacket
    {
        byte[] GetBytes();
    }
}
