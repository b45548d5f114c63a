using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Adjustment.CommunicationManager
{
    public sealed class SerialConnection : Connection
    {
        public SerialConnection(SerialPort transport)
        {
            Transport = transport;
            CloseConnectionTimer.Interval = 1000 * 5;
        }

        public SerialPort Transport { get; }

        public Task WriteDataAsync(byte[] data)
        {
            return Task.Run(() => Transport.Write(data, 0, data.Length));
        }

        /// <summary>
        /// Waits up to the port's read timeout for a first byte, then takes every byte that has
        /// arrived.
        /// </summary>
        public Task<byte[]> ReadDataAsync()
        {
            return Task.Run(() =>
            {
                var first = (byte) Transport.ReadByte();
                var rest = new byte[Transport.BytesToRead];
                var read = rest.Length > 0 ? Transport.Read(rest, 0, rest.Length) : 0;
                return new[] {first}.Concat(rest.Take(read)).ToArray();
            });
        }

        public Task<byte[]> ReadDataAsync(int count)
        {
            return Task.Run(() =>
            {
                var data = new byte[count];
                for (var read = 0; read < count;)
                    read += Transport.Read(data, read, count - read);
                return data;
            });
        }

        /// <summary>
        /// An empty name stands in when the port has none.
        /// </summary>
        internal override string Name => Transport.PortName ?? "";

        protected override void OnCloseConnectionTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // A link activated again since the timer fired belongs to its new holder and stays
            // open; the holder's release starts the timer again.
            if (!Semaphore.WaitOne(0))
                return;
            try
            {
                // Unsubscribing first makes the close run at most once for this link, even if the
                // timer is started again.
                CloseConnectionTimer.Elapsed -= OnCloseConnectionTimerElapsed;
                Transport.Close();
                Transport.Dispose();
            }
            finally
            {
                // Closed is raised even when closing or disposing throws, so the pool still drops
                // the link.
                OnClosed();
                // A caller that found the link meanwhile gets it closed and drops it.
                Semaphore.Release();
            }
        }
    }
}
