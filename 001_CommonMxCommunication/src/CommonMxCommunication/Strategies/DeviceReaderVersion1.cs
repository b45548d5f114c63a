using System;
using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Strategies
{
    /// <summary>
    /// Reads a decrypted device program of protocol versions 3, 4 and 4.1. The program starts
    /// with its header: bytes 8..11 CRC-32 of bytes 12 onward, int32 offsets at 16 and 20, the
    /// container count at 36 and then one 8-byte entry per container (int32 id, int32 size). The
    /// storage container header follows the entries and both offset areas, so the storage
    /// container is read from the whole program.
    /// </summary>
    public class DeviceReaderVersion1 : IDeviceProgramReaderStrategy
    {
        private const int ContainerCountPosition = 36;
        private const int ContainerEntriesPosition = 40;
        private const int ContainerEntryLength = 8;
        private const int ConfigurationVersionPosition = 3;

        public MxRawDevice GetMxRawDevice(byte[] workingProgram)
        {
            var count = BitConverter.ToInt32(workingProgram, ContainerCountPosition);
            var containersIds = new List<int>();
            for (var i = 0; i < count; i++)
            {
                containersIds.Add(BitConverter.ToInt32(workingProgram, ContainerEntriesPosition + i * ContainerEntryLength));
            }
            return new MxRawDevice(workingProgram, workingProgram, containersIds);
        }

        /// <summary>
        /// The version is the ConfigurationVersion byte of the storage container header.
        /// </summary>
        public int ReadStorageContainerVersion(byte[] storageContainer)
        {
            var offset1 = BitConverter.ToInt32(storageContainer, 16);
            var offset2 = BitConverter.ToInt32(storageContainer, 20);
            var count = BitConverter.ToInt32(storageContainer, ContainerCountPosition);
            var headerPosition = ContainerEntriesPosition + count * ContainerEntryLength + offset1 + offset2;
            return storageContainer[headerPosition + ConfigurationVersionPosition];
        }
    }
}
