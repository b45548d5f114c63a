/*
 * Describes one known device configuration by id, name, version, category and identity hash, plus
 * an untyped bundle.
 */
namespace Configurer.CommonObjects.Interfaces
{
    public interface IDeviceConfiguration
    {
        string Id { get; }

        string Name { get; }

        string Version { get; }

        string Category { get; }

        string IdentityHash { get; }

        object Bundle { get; }
    }
}
