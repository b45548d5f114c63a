using System.Runtime.Serialization;

namespace Calibration.Configuration.NodeOptions
{
    /// <summary>
    /// Base of the options attached to a node of a calibration case.
    /// </summary>
    [DataContract]
    public class NodeOption
    {
    }
}
