/*
 * Contract for an object that can be focused using a supplied FocusData.
 */
namespace Jalmenex.UI.Framework.FocusExtension
{
    public interface IFocusable
    {
        void Focus(FocusData focusData);
    }
}
