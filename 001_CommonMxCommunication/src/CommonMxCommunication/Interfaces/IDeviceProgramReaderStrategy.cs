using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Interfaces
{
    /// <summary>
    /// Defines the IDeviceProgramReaderStrategy.
    /// </summary>
    public interface IDeviceProgramReaderStrategy
    {
        /// <summary>
        /// The GetMxRawDevice.
        /// </summary>
        /// <param name="workingProgram">The workingProgram<see cref="byte[]"/>.</param>
        /// <returns>The <see cref="MxRawDevice"/>.</returns>
        MxRawDevice GetMxRawDevice(byte[] workingProgram);

        /// <summary>
        /// The ReadStorageContainerVeriosn.
        /// </summary>
        /// <param name="storageContainer">The storageContainer<see cref="byte[]"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        int ReadStorageContainerVersion(byte[] storageContainer);
    }
}
