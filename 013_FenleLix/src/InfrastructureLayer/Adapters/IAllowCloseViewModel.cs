/*
 * Lets a view model report through one flag whether closing is allowed.
 */
namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IAllowCloseViewModel
    {
        bool AllowClose { get; }
    }
}
