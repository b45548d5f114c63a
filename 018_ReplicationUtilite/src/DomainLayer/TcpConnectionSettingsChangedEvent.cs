/*
 * An event with no data; only its type carries meaning.
 */
namespace ReplicationUtilite.DomainLayer
{
    public class TcpConnectionSettingsChangedEvent : DomainEvent
    {
        
    }
}
