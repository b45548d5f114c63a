/*
 * Creates a Modbus master for a device, choosing the transport from its connection type. Serial
 * devices get an RTU master over the injected port, returned as an already completed task.
 * Ethernet devices connect asynchronously over TCP through an AsyncEnumerator iterator wrapped as
 * a task.
 */
using Modbus.Device;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.DomainLayer;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.InfrastructureLayer.Details
{
	internal sealed class ModbusMasterFactory : IModbusMasterFactory {
		private readonly SerialPort _serialPort;

		internal ModbusMasterFactory(SerialPort serialPort) {
			_serialPort = serialPort;
		}

		public Task<IModbusMaster> CreateByDevice(Device device, CancellationToken token) {
			// A token already cancelled throws here, outside the try, instead of coming back as a
			// faulted task.
			token.ThrowIfCancellationRequested();
			var taskCompletionSource = new TaskCompletionSource<IModbusMaster>();
			try {
				switch (device.ConnectionType) {
					case ConnectionType.SerialPort:
						var serialMaster = ModbusSerialMaster.CreateRtu(_serialPort);
						// Serial reads and writes wait up to 1500 ms, far longer than the 100 ms
						// used for TCP.
						serialMaster.Transport.ReadTimeout = 1500;
						serialMaster.Transport.WriteTimeout = 1500;
						taskCompletionSource.SetResult(serialMaster);
						break;
					case ConnectionType.Ethernet:
						var ae = new AsyncEnumerator<IModbusMaster>();
						// The task completes when the iterator below finishes and sets ae.Result.
						return Task<IModbusMaster>.Factory.FromAsync(ae.BeginExecute, ae.EndExecute, ConnectByTcp(ae, device, token), null);
					default:
						throw new NotSupportedException();
				}
			}
			catch (Exception exception) {
				// Any failure, including an unsupported connection type, reaches the caller as a
				// faulted task.
				taskCompletionSource.TrySetException(exception);
			}
			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Yields once while the TCP connect is pending on port 502, the standard Modbus TCP port;
		/// cancelling the token cancels the enumerator.
		/// </summary>
		private static IEnumerator<int> ConnectByTcp(AsyncEnumerator<IModbusMaster> ae, Device device,
			CancellationToken token) {
			var tcpClient = new TcpClient();
			using(token.Register(() => ae.Cancel(null))) {
				yield return Task.Factory.FromAsync<IPAddress, int>(tcpClient.BeginConnect, tcpClient.EndConnect,
					IPAddress.Parse(device.IpAddress), 502, null).WithAwaiter(ae);
				try {
					// Rethrows the connect failure; on cancellation the socket is closed before
					// propagating.
					ae.GetTaskResult();
				}
				catch (OperationCanceledException) {
					tcpClient.Close();
					throw;
				}
			}
			var master = ModbusIpMaster.CreateIp(tcpClient);
			master.Transport.ReadTimeout = 100;
			master.Transport.WriteTimeout = 100;
			ae.Result = master;
		}
	}
}
