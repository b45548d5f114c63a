/*
 * Holds the kind, identity, protocol name and caption of the device or container whose calibration
 * cases are loaded; no value can change after construction.
 */
using CalibrationUtilityTool.CommonObject.Type;

namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// The device or container whose calibration cases are loaded.
    /// </summary>
    public class CalibrationEntity
    {
        /// <summary>
        /// Every argument is stored as given, and none is checked for null or empty.
        /// </summary>
        public CalibrationEntity(TypeCalibrationEntity type, string identity, string protocolName, string caption)
        {
            Type = type;
            Identity = identity;
            ProtocolName = protocolName;
            Caption = caption;
        }

        public TypeCalibrationEntity Type { get; }

        public string Identity { get; }

        public string ProtocolName { get; }

        public string Caption { get; }
    }
}
