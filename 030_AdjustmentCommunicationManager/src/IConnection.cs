namespace Adjustment.CommunicationManager
{
    /// <summary>
    /// A pooled link handed out by <see cref="CommunicationPool"/> and given back through
    /// ReleaseConnection.
    /// </summary>
    public interface IConnection
    {
    }
}
