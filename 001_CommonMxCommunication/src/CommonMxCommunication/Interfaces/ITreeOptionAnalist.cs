using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Interfaces
{
    /// <summary>
    ///     Defines the TreeOptionAnalist.
    /// </summary>
    public interface ITreeOptionAnalist
    {
        /// <summary>
        ///     The SetNodeOptions.
        /// </summary>
        /// <param name="node">The node<see cref="Node" />.</param>
        void SetNodeOptions(Node node, List<AdditionalStatus> statuses);
    }
}
