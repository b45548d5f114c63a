namespace Configurer.CommonObjects.Services
{
    /// <summary>
    /// Marks a device whose parameters can be read and written.
    /// </summary>
    public interface IReadWriteService
    {
    }
}
