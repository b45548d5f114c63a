using System.Runtime.Serialization;

namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// A calibration container of a device: its id and caption.
    /// </summary>
    [DataContract]
    public class CalibrationContainer
    {
        public CalibrationContainer(int id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        [DataMember]
        public int Id { get; private set; }

        [DataMember]
        public string Caption { get; private set; }

        public override string ToString()
        {
            return Caption;
        }
    }
}
