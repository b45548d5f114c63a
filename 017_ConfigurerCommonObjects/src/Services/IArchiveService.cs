/*
 * A device service that reads an archive asynchronously from a named source.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IArchiveService : IDeviceService
    {
        Task<Archive> ReadArchive(string source);
    }
}
