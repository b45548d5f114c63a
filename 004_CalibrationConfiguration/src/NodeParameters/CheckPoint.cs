using System.Runtime.Serialization;

namespace Calibration.Configuration.NodeParameters
{
    /// <summary>
    /// A calibration check point: its number and the reference value set at it.
    /// </summary>
    [DataContract]
    public class CheckPoint
    {
        public CheckPoint(int number, float value)
        {
            Number = number;
            Value = value;
        }

        [DataMember(Name = "num")]
        public int Number { get; set; }

        [DataMember(Name = "v")]
        public float Value { get; set; }
    }
}
