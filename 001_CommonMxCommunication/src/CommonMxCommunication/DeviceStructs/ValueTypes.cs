/*
 * Numeric codes for service value types. ParameterCommunication divides an Enum's length by eight,
 * rounding up, before sizing registers.
 */
namespace CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Типы данных сервисов.
    /// </summary>
    public enum ValueTypes
    {
        Float = 0x00,
        FixPointFloat = 0x01,
        Unsigned = 0x02,
        Signed = 0x03,
        Enum = 0x04,
        DateTime = 0x05,
        Date = 0x06,
        Time = 0x07,
        String = 0x08,
        Stream = 0x09,
    }
}
