/*
 * Kinds of configuration values, given explicit values 0 through 8 in declaration order.
 */
namespace Calibration.Configuration.DataTypes
{
    public enum ConfigValueType
    {
        Integer = 0,
        Uinteger = 1,
        Float = 2,
        String = 3,
        Date = 4,
        DateTime = 5,
        TimeSpan = 6,
        FixPoint = 7,
        Enumeration = 8
    }
}
