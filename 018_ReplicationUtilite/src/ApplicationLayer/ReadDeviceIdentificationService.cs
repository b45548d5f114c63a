/*
 * Reads a device's identification, as a device string and a version string, either through
 * Jalmenex parameters or through Modbus registers, and returns it as a Task. Each public method
 * creates an AsyncEnumerator and wraps its BeginExecute/EndExecute pair with
 * Task.Factory.FromAsync, so that enumerator drives a private iterator. The iterator yields at
 * every asynchronous read or write, then calls GetTaskResult to collect that step's outcome before
 * it moves on. It ends by storing the identification in ae.Result. The port-opening variant runs
 * the plain Modbus iterator nested inside an open/close pair on the transmitter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using ReplicationUtilite.DomainLayer;
using TransportLevel;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer
{
	public class ReadDeviceIdentificationService : IReadDeviceIdentificationService
	{
		public Task<DeviceIdentification> ReadByJalmenex(JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
		                                             IJalmenexParametersController parametersController,
		                                             CancellationToken token)
		{

			// The dev and ver parameters are only declared here; the iterator fills their Value by
			// reading them, then builds the result from those values.
			var devParameter = new JalmenexParameter(jalmenexProtocol.GetHash("dev"), TransportLevel.Converters.StringValueConverter.Instance,
			                                     false);
			var verParameter = new JalmenexParameter(jalmenexProtocol.GetHash("ver"), TransportLevel.Converters.StringValueConverter.Instance,
			                                     false);

			var ae = new AsyncEnumerator<DeviceIdentification>();
			return Task.Factory.FromAsync(ae.BeginExecute, ae.EndExecute,
			                              ReadIdenticationData(ae, devParameter, verParameter, jalmenexProtocol, transmitter,
			                                                   parametersController, token), null);
		}

		public Task<DeviceIdentification> ReadByModbus(IModbusMaster master, IModbusConnection connection, CancellationToken token)
		{

			var ae = new AsyncEnumerator<DeviceIdentification>();
			return Task.Factory.FromAsync(ae.BeginExecute, ae.EndExecute,
			                              ReadDeviceIdentificationByModbus(ae, master, connection, token), null);
		}

		public Task<DeviceIdentification> ReadByModbusWithPortOpening(IModbusMaster master, IModbusConnection connection,
		                                                               ITransmitter transmitter, CancellationToken token)
		{
			var ae = new AsyncEnumerator<DeviceIdentification>();
			return Task.Factory.FromAsync(ae.BeginExecute, ae.EndExecute,
			                              ReadDeviceIdentificationByModbusWithPortOpening(ae, master, connection, transmitter, token), null);
		}

		private static System.Collections.Generic.IEnumerator<int> ReadIdenticationData(
			AsyncEnumerator<DeviceIdentification> ae, JalmenexParameter dev, JalmenexParameter ver, JalmenexProtocol jalmenexProtocol, ITransmitter
			transmitter, IJalmenexParametersController parametersController, CancellationToken token)
		{
			// The "d.sel" byte parameter is read first and, if it is nonzero, written back as zero
			// before dev and ver are read.
			var parameter = new JalmenexParameter(jalmenexProtocol.GetHash("d.sel"), TransportLevel.Converters.ByteValueConverter.Instance, false);

			yield return parametersController.ReadParameter(parameter, transmitter, token).WithAwaiter(ae);

			try
			{
				// GetTaskResult rethrows the read's failure. A password-permission error is
				// tolerated, so the sequence continues with parameter.Value as it stands; every
				// other error ends the iterator.
				ae.GetTaskResult();
			}
			catch (ErrorParameterException e)
			{
				if (e.CodeError != ErrorCodes.InaccessiblePasswordPermissions)
				{
					throw;
				}
			}

			// For example, if the read gives 3, the value is set to 0 and written before dev is
			// read; if it gives 0, the write is skipped.
			if (Convert.ToByte(parameter.Value) != 0)
			{
				parameter.Value = (uint)0;

				yield return parametersController.WriteParameter(parameter, transmitter, token).WithAwaiter(ae);

				// Each GetTaskResult after a yield surfaces that step's failure, so a failed write
				// or read stops the later steps from running.
				ae.GetTaskResult();
			}

			yield return parametersController.ReadParameter(dev, transmitter, token).WithAwaiter(ae);

			ae.GetTaskResult();

			yield return parametersController.ReadParameter(ver, transmitter, token).WithAwaiter(ae);

			ae.GetTaskResult();

			ae.Result = new DeviceIdentification(dev.Value, ver.Value);
		}

		private static System.Collections.Generic.IEnumerator<int> ReadDeviceIdentificationByModbus(
			AsyncEnumerator<DeviceIdentification> ae, IModbusMaster master, IModbusConnection connection, CancellationToken token)
		{
			var stringConverter = new Jalmenex.MxProtocolCommon.DataConverters.StringConverter(16);

			// The device and version strings are read as blocks of 16 with one converter, at
			// 0xF000 and 0xF010, which is 16 past the first address.
			yield return connection.ReadParameter(master, 0xF000, 16, stringConverter, token).WithAwaiter(ae);

			var devValue = ae.GetTaskResult<string>();

			yield return connection.ReadParameter(master, 0xF010, 16, stringConverter, token).WithAwaiter(ae);

			var verValue = ae.GetTaskResult<string>();

			ae.Result = new DeviceIdentification(devValue, verValue);
		}

		private static System.Collections.Generic.IEnumerator<int> ReadDeviceIdentificationByModbusWithPortOpening(
			AsyncEnumerator<DeviceIdentification> ae, IModbusMaster master, IModbusConnection connection,
			ITransmitter transmitter, CancellationToken token)
		{
			try
			{
				// OpenPort sits inside the try, so ClosePort in the finally block runs even when
				// opening, the nested read or cancellation throws.
				transmitter.OpenPort();

				// The plain Modbus iterator runs under its own nested enumerator, and its
				// DeviceIdentification is copied into the outer ae.Result.
				yield return ae.FromAsyncEnumerator<DeviceIdentification>(
					enumerator => ReadDeviceIdentificationByModbus(enumerator, master, connection, token)).WithAwaiter(ae);

				ae.Result = ae.GetTaskResult<DeviceIdentification>();
			}
			finally
			{
				transmitter.ClosePort();
			}
		}
	}
}
