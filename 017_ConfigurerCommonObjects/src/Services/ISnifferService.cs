/*
 * A device service for sniffing: start and stop it, release its connection, send raw packets, and
 * read back a given number of bytes.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Services
{
    public interface ISnifferService : IDeviceService
    {
        Task StartSnifferAsync();
        Task StopSnifferAsync();
        void ReleaseSnifferConnection();

        Task SendPacket(byte[] packet);

        Task<byte[]> ReadPacket(int count);
    }
}
