namespace Jalmenex.UI.Framework.FocusExtension
{
    /// <summary>
    /// Describes a focus move for <see cref="IFocusable.Focus"/>.
    /// </summary>
    public class FocusData
    {
    }
}
