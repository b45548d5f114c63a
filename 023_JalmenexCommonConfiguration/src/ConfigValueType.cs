/*
 * Lists eleven value kinds, from Integer and Float to Boolean and Byte.
 */
namespace Jalmenex.CommonConfiguration
{
    public enum ConfigValueType
    {
        Integer,
        Uinteger,
        Float,
        String,
        Date,
        DateTime,
        TimeSpan,
        FixPoint,
        Enumeration,
        Boolean,
        Byte
    }
}
