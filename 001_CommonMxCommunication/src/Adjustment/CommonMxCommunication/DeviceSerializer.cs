/*
 * Turns an encrypted device program into an MxProtocolDevice node tree. The constructor only
 * stores its arguments. ReadConfiguration decrypts the program with the password and checks a
 * CRC-32 stored in the header. It then parses the plain bytes with a program reader picked by
 * version, and the storage container with a reader picked by the container's own version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Adjustment.CommonMxCommunication.DeviceStructs;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using CommonMxCommunication;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Factories;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication
{
    public class DeviceSerializer
    {
        private readonly byte[] _deviceProgram;
        private readonly string _version;
        private readonly string _deviceName;
        private readonly List<AdditionalStatus> _statuses;

        public DeviceSerializer(byte[] deviceProgram, string deviceName, string version, List<AdditionalStatus> statuses)
        {
            _deviceProgram = deviceProgram;
            _deviceName = deviceName;
            _version = version;
            _statuses = statuses;
        }

        /// <summary>
        /// A wrong password yields bytes that fail the CRC check, so it surfaces as
        /// TreeConstructingException, logged before it is thrown. A non-numeric version parses to 0
        /// for the container reader lookup, while the device keeps the original string. The first
        /// parsed node becomes the root and the rest are passed separately.
        /// </summary>
        public MxProtocolDevice ReadConfiguration(string password)
        {
            var deviceProgramReaderStrategy = DeviceProgramReaderFactory.GetDevicProgramReader(_version);
            var plainDeviceProgram = CryptoHelper.Decrypt(_deviceProgram, password, PaddingMode.None);
            if (!CheckFileCrc(plainDeviceProgram))
            {
                var ex = new TreeConstructingException(Resources.ConfigurationProtocol_CrcCheckError);
                JalmenexLogging.LogErrorException(typeof(DeviceSerializer), "ctor", 
                    "Version " + _version, ex);
                throw ex;
            }
            var device = deviceProgramReaderStrategy.GetMxRawDevice(plainDeviceProgram);
                int.TryParse(_version, out var version);
                var storageContainerReaderStrategy =
                    StorageContainerReaderFacotory.GetStorageContainerReader(
                        deviceProgramReaderStrategy.ReadStorageContainerVersion(
                            device.StorageContainer), version);
                var nodesTree = storageContainerReaderStrategy.
                    ReadStorageContainerTree(device.StorageContainer).ToList();
                return new MxProtocolDevice(
                    nodesTree.First(), nodesTree.Skip(1).ToList(), device, _version) {Name = _deviceName};
        }

        private bool CheckFileCrc(byte[] plainDeviceProgram)
        {
            // CRC-32 with polynomial 0xEDB88320 and seed 0xFFFFFFFF over everything after the
            // 12-byte header. It is compared with the uint at bytes 8 to 11, read in the machine's
            // byte order.
            var crc = CrcGenerator.Compute(0xEDB88320, 0xFFFFFFFF, plainDeviceProgram.Skip(12).ToArray());
            var receivedCrc = BitConverter.ToUInt32(
                plainDeviceProgram.Skip(8).Take(4).ToArray(), 0);
            return receivedCrc == crc;
        }
    }
}
