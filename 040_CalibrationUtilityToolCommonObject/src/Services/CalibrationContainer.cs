using System.Runtime.Serialization;

namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// A calibration container of a device: its id and name.
    /// </summary>
    [DataContract]
    public class CalibrationContainer
    {
        public CalibrationContainer(int id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember]
        public int Id { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
