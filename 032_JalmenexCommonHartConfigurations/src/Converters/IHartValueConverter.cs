/*
 * Contract for turning raw parameter bytes into values and back, where Update also receives the
 * previous value.
 */
namespace Jalmenex.Common.HartConfigurations.Converters
{
    public interface IHartValueConverter
    {
        object Convert(byte[] rawValue);

        byte[] ConvertBack(object value);

        object Update(byte[] rawValue, object oldValue);

        string ValueType { get; }
    }
}
