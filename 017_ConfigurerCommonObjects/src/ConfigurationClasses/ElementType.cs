/*
 * Lists the data types a configuration element can hold. These cover numbers, enums, date and time
 * forms, strings, streams, network addresses, passwords and groups.
 */
namespace Configurer.CommonObjects.ConfigurationClasses
{
    public enum ElementType
    {
        Float,
        FixPoint,
        Unsigned,
        Signed,
        Enum,
        DateTime,
        Date,
        Time,
        String,
        Stream,
        IpAddress,
        Bool,
        Byte,
        Variant,
        OpcTime,
        Password,
        GROUP,
        MacAdress,
        MSPLaboratory
    }
}
