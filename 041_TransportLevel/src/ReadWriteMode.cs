/*
 * Chooses whether a protocol request reads a parameter or writes one.
 */
namespace TransportLevel
{
    public enum ReadWriteMode
    {
        Read,
        Write
    }
}
