namespace Configurer.CommonObjects.GatewayClasses
{
    /// <summary>
    /// One record of a gateway routing table.
    /// </summary>
    public interface IRoutingTableRecord
    {
    }
}
