/*
 * Two modes for a network search: Scan or Find.
 */
namespace FenleLix.InfrastructureLayer.Adapters
{
    public enum NetworkSearchMode
    {
        Scan, 
        Find
    }
}
