/*
 * Contract for any object exposing a read-write IsSelected boolean flag.
 */
namespace Jalmenex.UI.Framework.FocusExtension
{
    public interface ISelected
    {
        bool IsSelected { get; set; }
    }
}
