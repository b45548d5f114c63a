namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// Преобразование значения в байты регистров Modbus и обратно.
    /// </summary>
    public interface IModbusValueConverter<T>
    {
        T Convert(byte[] rawValue);

        byte[] ConvertBack(T value);
    }
}
