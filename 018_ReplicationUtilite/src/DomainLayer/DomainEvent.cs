namespace ReplicationUtilite.DomainLayer
{
    /// <summary>
    /// Базовый класс для доменных событий
    /// </summary>
    public abstract class DomainEvent
    {
    }
}
