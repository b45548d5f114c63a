/*
 * Contract for any object exposing a read-write IsFocused boolean flag.
 */
namespace Jalmenex.UI.Framework.FocusExtension
{
    public interface IFocused
    {
        bool IsFocused { get; set; }
    }
}
