/*
 * Names two network search modes, Scan and Find, as plain enum values.
 */
namespace FenleLix.Tools 
{
    public enum NetworkSearchMode
    {
        Scan,
        Find
    }
}
