/*
 * Reads and writes parameter values on a serial device through the Jalmenex protocol master. Each
 * call borrows a pooled serial connection built from the stored settings, creates a master on its
 * transport with logging off, sets the configured timeout, runs the blocking read or write on a
 * task and releases the connection in finally. IO errors and timeouts are rethrown as
 * DeviceOfflineException naming the address and port. The settings are serialized through the data
 * contract.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Properties;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.Exceptions;
using OwenioNet;
using OwenioNet.ExceptionHandler;
using OwenioNet.Log;
using OwenioNet.Types;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
    [DataContract]
    public class JalmenexMasterLoader
        : ILoader
    {
        /// <summary>
        /// Both timeouts come from one stored setting that is read again on every access, so they
        /// never differ. An empty setting gives 160, the same value as the minimum in
        /// JalmenexReadWriteTimeout, and text that is not a number makes int.Parse throw.
        /// </summary>
        public static int JalmenexWriteTimeout =>
            string.IsNullOrEmpty(Properties.Settings.Default.JalmenexReadWriteTimeout)
                ? 160
                : int.Parse(Properties.Settings.Default.JalmenexReadWriteTimeout);
        public static int JalmenexReadTimeout =>
            string.IsNullOrEmpty(Properties.Settings.Default.JalmenexReadWriteTimeout)
                ? 160
                : int.Parse(Properties.Settings.Default.JalmenexReadWriteTimeout);

        public IDeviceCommunicationSettings CommunicationSettings
        {
            get { return _communicationSettings; }
            // Plain serial settings (a replaced port or address) keep the address length in use;
            // settings of any other type become null.
            set
            {
                // With no current settings, converted serial settings fall back to Bits8
                // addressing.
                _communicationSettings = value as JalmenexSerialPortDeviceCommunicationSettings
                    ?? (value is SerialPortDeviceCommunicationSettings serial
                        ? new JalmenexSerialPortDeviceCommunicationSettings(serial.Address, serial.BaudRate, serial.Parity, serial.DataBits,
                            serial.StopBits, serial.SerialPort, _communicationSettings?.AddressLengthType ?? AddressLengthType.Bits8)
                        : null);
            }
        }

        #region Fields and properties

        [DataMember]
        private JalmenexSerialPortDeviceCommunicationSettings _communicationSettings;

        #endregion

        /// <summary>
        /// Writes data for the parameter named by hash to the device address plus channelAddress,
        /// so Address "16" with channelAddress 2 targets 18. Address must parse as an integer; a
        /// FormatException is not caught and is not turned into DeviceOfflineException.
        /// </summary>
        public async Task WriteData(byte[] data, string hash, int channelAddress = 0, ushort? parameterIndex = null)
        {
            SerialConnection comCommunication = null;
            try
            {
                comCommunication = CommunicationPool.GetSerialPortConnection(_communicationSettings.SerialPort,
                    _communicationSettings.BaudRate, _communicationSettings.Parity, _communicationSettings.DataBits,
                    _communicationSettings.StopBits, false);
                var master = JalmenexProtocolMaster.Create(comCommunication.Transport, null);
                master.DisableLogging = true;
                master.Transport.WriteTimeout = JalmenexWriteTimeout;
                // The blocking protocol write runs on a task, and its exceptions surface at the
                // await, where the catch blocks below handle them.
                await Task.Factory.StartNew(() =>
                {
                    master.JalmenexWrite(int.Parse(_communicationSettings.Address) + channelAddress,
                        _communicationSettings.AddressLengthType, hash, data, parameterIndex);
                });
            }
            catch (IOException)
            {
                // Message text takes the form "16 (COM3)": the address, then the serial port.
                throw new DeviceOfflineException(_communicationSettings.Address + " (" + _communicationSettings.SerialPort + ")");
            }
            catch (TimeoutException)
            {
                throw new DeviceOfflineException(_communicationSettings.Address + " (" + _communicationSettings.SerialPort + ")");
            }
            finally
            {
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        /// <summary>
        /// Counterpart of WriteData using the read timeout; returns the raw bytes the master reads
        /// for hash at the address plus channelAddress.
        /// </summary>
        public async Task<byte[]> ReadData(string hash, int channelAddress = 0, ushort? parameterIndex = null)
        {
            SerialConnection comCommunication = null;
            try
            {
                comCommunication = CommunicationPool.GetSerialPortConnection(_communicationSettings.SerialPort,
                    _communicationSettings.BaudRate, _communicationSettings.Parity, _communicationSettings.DataBits,
                    _communicationSettings.StopBits, false);
                var master = JalmenexProtocolMaster.Create(comCommunication.Transport, null);
                master.DisableLogging = true;
                master.Transport.ReadTimeout = JalmenexReadTimeout;
                // Awaiting inside the try keeps the connection borrowed until the read finishes.
                return await Task.Factory.StartNew(() =>
                    {
                        return master.JalmenexRead(int.Parse(_communicationSettings.Address) + channelAddress,
                            _communicationSettings.AddressLengthType, hash, parameterIndex);
                    }
                );
            }
            catch (IOException)
            {
                throw new DeviceOfflineException(_communicationSettings.Address + " (" + _communicationSettings.SerialPort + ")");
            }
            catch (TimeoutException)
            {
                throw new DeviceOfflineException(_communicationSettings.Address + " (" + _communicationSettings.SerialPort + ")");
            }
            finally
            {
                // The null check covers a failure in GetSerialPortConnection, when nothing was
                // borrowed.
                if (comCommunication != null)
                    CommunicationPool.ReleaseConnection(comCommunication);
            }
        }
    }
}
