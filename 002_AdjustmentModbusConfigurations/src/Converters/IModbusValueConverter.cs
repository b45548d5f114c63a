/*
 * Converts between raw Modbus bytes and a parameter value, in both directions.
 */
namespace Adjustment.ModbusConfigurations.Converters
{
    public interface IModbusValueConverter
    {
        object Convert(byte[] rawValue);
        byte[] ConvertBack(object value);
        object Update(byte[] rawValue, object oldValue);
        string ValueType { get; }
    }
}
