using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// The sniffer of an Mx universal gateway speaks on the device's own link: starting holds the
    /// link, packets go out and come in raw on it, and releasing hands it back.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxSnifferService : ISnifferService, ICommunicationRequiredService
    {
        public MxSnifferService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(MxSnifferService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public Task StartSnifferAsync() => Communication.LockConnection();

        public Task StopSnifferAsync()
        {
            ReleaseSnifferConnection();
            return Task.CompletedTask;
        }

        public void ReleaseSnifferConnection() => Communication.ReleaseConnection();

        public Task SendPacket(byte[] packet) => Communication.WriteDataAsync(packet);

        public Task<byte[]> ReadPacket(int count) => Communication.ReadDataAsync(count);
    }
}
