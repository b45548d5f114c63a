/*
 * Lists the ten HART values that HartCommunication can read or write, such as DeviceId or
 * DampingValue.
 */
namespace Jalmenex.CommonConfiguration.Communications
{
    public enum HartParameter
    {
        DeviceId,
        DeviceType,
        PrimaryVariableValue,
        UnitOfMeasurement,
        UpperRangeValue,
        LowerRangeValue,
        DampingValue,
        AlarmLoopCurrent,
        TransferFunctionCode,
        PrimaryVariableZero
    }
}
