/*
 * Anything offered as an option, identified only by its name.
 */
namespace Configurer.CommonObjects.Interfaces
{
    public interface IOption
    {
        string Name { get; }
    }
}
