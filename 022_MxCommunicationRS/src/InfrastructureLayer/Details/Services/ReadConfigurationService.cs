/*
 * Reads a device's configuration at one Modbus address over RTU, borrowing a pooled serial
 * connection for the channel's port with the given line settings. It wraps the read in start,
 * finish, elapsed-time and error logging; errors are logged and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using CommonMxCommunication;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Jalmenex.Common.Tools.Logging;
using Modbus.Device;
using MxCommunicationRS.Communications;

namespace MxCommunicationRS.InfrastructureLayer.Details.Services
{
	/// <summary>
	/// Reads the configuration of the device at one Modbus address over RTU on a pooled serial
	/// connection of the channel's port.
	/// </summary>
	public class ReadConfigurationService
	{
		public async Task<Configurer.CommonObjects.ProjectClasses.Device> ReadConfigurationAsync(byte slaveAddress,
			CommunicationChannel channel, SerialCommunicationSettings settings, string password, CancellationToken cancellationToken)
		{
			var type = GetType();
			var sw = Stopwatch.StartNew();
			JalmenexLogging.LogMethodStartingFinished(type, nameof(ReadConfigurationAsync), slaveAddress.ToString(), true);
			try
			{
				// Any channel other than a SerialPortChannel throws InvalidCastException here,
				// which is logged and rethrown like other errors.
				var portName = ((SerialPortChannel) channel).PortName;
				var connection = CommunicationPool.GetSerialPortConnection(portName, settings.BaudRate, settings.Parity,
					settings.DataBits, settings.StopBits);
				try
				{
					var master = ModbusSerialMaster.CreateRtu(connection.Transport);
					master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
					master.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
					// A serial communication object for the same address and line settings is
					// built only to be passed into FindConfigurationAsync.
					var communication = new MxRsDeviceCommunication(slaveAddress.ToString(), settings.BaudRate, settings.Parity,
						settings.DataBits, settings.StopBits, portName);
					return await new DeviceModbusConnection(master, slaveAddress).FindConfigurationAsync(communication, password,
						new List<AdditionalStatus>(), cancellationToken);
				}
				finally
				{
					// This runs after the awaited read finishes, so the connection stays borrowed
					// for the whole read.
					CommunicationPool.ReleaseConnection(connection);
				}
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogErrorException(type, nameof(ReadConfigurationAsync), slaveAddress.ToString(), ex);
				throw;
			}
			finally
			{
				// The finish entry and the elapsed time are logged on success and failure alike.
				JalmenexLogging.LogMethodStartingFinished(type, nameof(ReadConfigurationAsync), slaveAddress.ToString(), false);
				JalmenexLogging.LogElapsedTime(type, nameof(ReadConfigurationAsync), sw.Elapsed);
			}
		}
	}
}
