using System.Net.Sockets;
using System.Timers;

namespace Adjustment.CommunicationManager
{
    public sealed class TcpConnection : Connection
    {
        private readonly string _ip;
        private readonly int _port;
        public TcpConnection(TcpClient transport, string ip, int port)
        {
            _ip = ip;
            _port = port;
            CloseConnectionTimer.Interval = 1000 * 5;
            Transport = transport;
        }

        public TcpClient Transport { get; }

        internal override string Name => $"{_ip}{_port}";

        protected override void OnCloseConnectionTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // A link activated again since the timer fired belongs to its new holder and stays
            // open; the holder's release starts the timer again.
            if (!Semaphore.WaitOne(0))
                return;
            try
            {
                // Unsubscribing first keeps a restarted timer from closing the client a second
                // time.
                CloseConnectionTimer.Elapsed -= OnCloseConnectionTimerElapsed;
                Transport.Close();
            }
            finally
            {
                OnClosed();
                // A caller that found the link meanwhile gets it closed and drops it.
                Semaphore.Release();
            }
        }
    }
}
