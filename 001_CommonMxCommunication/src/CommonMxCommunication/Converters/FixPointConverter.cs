/*
 * Converts signed raw values to FixPoint numbers that carry a point position. The position comes
 * from the node's modificator with header 5, read as a one-byte signed value. Reads keep the raw
 * integer unchanged, and writes send FixPoint.Value back through the same signed conversion.
 */
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Localization.Properties;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public partial class FixPointConverter : IModbusValueConverter
    {
        [DataMember]
        private readonly int _dataLength;

        [DataMember]
        public readonly int PointPosition;

        public FixPointConverter(int dataLength, Node node)
        {
            _dataLength = dataLength;
            var pointMod = node.Modificators.FirstOrDefault(mod => mod.Header == 5);
            var converter = new SignedModbusConverter(1);
            // A modificator without a value gives position 0.
            PointPosition = pointMod.Value != null ? System.Convert.ToInt32(converter.Convert(pointMod.Value)) : 0;
        }

        public object Convert(byte[] rawValue)
        {
            return new FixPoint(
                (long) new SignedModbusConverter(_dataLength).Convert(
                    rawValue), PointPosition);
        }

        public byte[] ConvertBack(object value)
        {
            var fixPoint = (FixPoint) value;
            return new SignedModbusConverter(_dataLength).ConvertBack(fixPoint.Value);
        }

        /// <summary>
        /// Unlike Convert, which uses the node's position, Update keeps the point position of the
        /// old value, so oldValue must be a FixPoint.
        /// </summary>
        public object Update(byte[] rawValue, object oldValue)
        {
            var fixPoint = (FixPoint) oldValue;
            return new FixPoint(
                (long)new SignedModbusConverter(_dataLength).Convert(
                    rawValue), fixPoint.PointPosition);
        }

        public string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_FixPointValueType,
            _dataLength*8);
    }
}
