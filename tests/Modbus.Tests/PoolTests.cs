/*
 * Checks the static CommunicationPool against the serial port and TCP endpoint that the Lines
 * fixture provides. The first test takes a serial link and a TCP link. It sees the port reported
 * busy only until release, and gets the very same objects back after release. After six idle
 * seconds it finds them closed and replaced by new open links. The second test shows that when a
 * released TCP link's socket is disconnected, the next request throws and closes that link, and
 * the request after that gets a fresh link.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using Xunit;

namespace Modbus.Tests
{
    public class PoolTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public PoolTests(Lines lines)
        {
            _lines = lines;
        }

        [Fact]
        public async Task PoolLendsReusesReleasesAndClosesIdleLinks()
        {
            var serial = CommunicationPool.GetSerialPortConnection(_lines.MasterPort, 9600, Parity.None, 8, StopBits.One);
            var tcp = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            Assert.True(CommunicationPool.IsBusySerialPortConnection(_lines.MasterPort));
            CommunicationPool.ReleaseConnection(serial);
            CommunicationPool.ReleaseConnection(tcp);
            Assert.False(CommunicationPool.IsBusySerialPortConnection(_lines.MasterPort));

            var serialAgain = CommunicationPool.GetSerialPortConnection(_lines.MasterPort, 9600, Parity.None, 8, StopBits.One, false);
            Assert.Same(serial, serialAgain);
            Assert.Same(tcp, await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort));
            CommunicationPool.ReleaseConnection(serialAgain);
            CommunicationPool.ReleaseConnection(tcp);

            // The pool closes idle links on its own; the test expects that to have happened within
            // six seconds of the release.
            Thread.Sleep(6000);
            Assert.False(serial.Transport.IsOpen);
            var serialNew = CommunicationPool.GetSerialPortConnection(_lines.MasterPort, 9600, Parity.None, 8, StopBits.One);
            var tcpNew = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            Assert.NotSame(serial, serialNew);
            Assert.NotSame(tcp, tcpNew);
            Assert.True(serialNew.Transport.IsOpen && tcpNew.Transport.Connected);
            CommunicationPool.ReleaseConnection(serialNew);
            CommunicationPool.ReleaseConnection(tcpNew);
        }

        [Fact]
        public async Task DroppedTcpLinkIsClosedNotLent()
        {
            var tcp = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            CommunicationPool.ReleaseConnection(tcp);
            tcp.Transport.Client.Disconnect(false);

            // The dropped link is noticed when it would be lent: this call throws, and the pool
            // closes the link, which leaves its Client null.
            await Assert.ThrowsAsync<InvalidOperationException>(() => CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort));
            Assert.Null(tcp.Transport.Client);
            var fresh = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            Assert.NotSame(tcp, fresh);
            CommunicationPool.ReleaseConnection(fresh);
        }
    }
}
