using System.Runtime.Serialization;
using Calibration.Configuration.NodeParameters;

namespace Calibration.Configuration.TreeNodes
{
    /// <summary>
    /// Catalog of one calibrated direction of the device.
    /// </summary>
    [DataContract]
    public class CatalogDevice : Node
    {
        public CatalogDevice(int id, int parentId) : base(id, parentId)
        {
        }

        [DataMember(Name = "dev")]
        public CalibrationDevice CalibrationDevice { get; set; }
    }
}
