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
            }
        }
    }
}
