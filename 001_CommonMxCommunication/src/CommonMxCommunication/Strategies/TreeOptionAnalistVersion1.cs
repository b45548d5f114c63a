using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Strategies
{
    /// <summary>
    /// Node options of protocol versions 3 to 4.1. Their images carry every node setting in the
    /// node's own modificators, so no node gets further options or statuses.
    /// </summary>
    public class TreeOptionAnalistVersion1 : ITreeOptionAnalist
    {
        public void SetNodeOptions(Node node, List<AdditionalStatus> statuses)
        {
        }
    }
}
