/*
 * Provides a raw byte channel for sniffing: write a message, then read bytes with or without a
 * count.
 */
using System.Threading.Tasks;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface ISnifferCommunication
    {
        Task WriteDataAsync(byte[] message);

        Task<byte[]> ReadDataAsync();
        Task<byte[]> ReadDataAsync(int count);
    }
}
