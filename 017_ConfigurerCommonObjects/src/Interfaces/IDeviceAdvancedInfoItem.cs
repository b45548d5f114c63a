namespace Configurer.CommonObjects.Interfaces
{
    /// <summary>
    /// One entry of an IDeviceAdvancedInfo.
    /// </summary>
    public interface IDeviceAdvancedInfoItem
    {
    }
}
