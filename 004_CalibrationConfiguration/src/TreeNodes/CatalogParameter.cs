using System.Runtime.Serialization;
using Calibration.Configuration.NodeParameters;

namespace Calibration.Configuration.TreeNodes
{
    /// <summary>
    /// Catalog of one calibrated parameter; its child nodes are the device values it uses.
    /// </summary>
    [DataContract]
    public class CatalogParameter : Node
    {
        public CatalogParameter(int id, int parentId) : base(id, parentId)
        {
        }

        [DataMember(Name = "prm")]
        public CalibrationParameter CalibrationParameter { get; set; }
    }
}
