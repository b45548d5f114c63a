/*
 * Lets a view model report, through a read-only flag, whether closing is allowed.
 */
namespace FenleLix.Tools
{
    public interface IAllowCloseViewModel
    {
        bool AllowClose { get; }
    }
}
