/*
 * Hands out the conflict resolution service for the chosen resolution type.
 */
namespace Configurer.CommonObjects.ConflictResolutionClasses
{
    public interface IConflictResolutionFactory
    {
        IConflictResolutionService GetInstance(ConflictResolutionType type);
    }
}
