using CommonMxCommunication.DeviceStructs;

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
        void SetNodeOptions(Node node);
    }
}
