using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Interfaces
{
    /// <summary>
    /// Defines the IStorageContainerReaderStrategy.
    /// </summary>
    public interface IStorageContainerReaderStrategy
    {
        /// <summary>
        /// The ReadStorageContainerTree.
        /// </summary>
        /// <param name="storageContainer">The storageContainer<see cref="byte[]"/>.</param>
        /// <returns>The <see cref="List{Node}"/>.</returns>
        List<Node> ReadStorageContainerTree(byte[] storageContainer);
    }
}
