/*
 * Gives the outcome of a read or write as fixed values 0 to 2, including partial success.
 */
namespace Configurer.CommonObjects.CommunicationClasses
{
    public enum ReadWriteStatus
    {
        Success = 0,
        Fail = 1,
        PartialSuccess = 2

    }
}
