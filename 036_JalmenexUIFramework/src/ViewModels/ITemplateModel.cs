/*
 * Contract for models exposing a read-write DisplayAs string value.
 */
namespace Jalmenex.UI.Framework.ViewModels
{
    public interface ITemplateModel
    {
        string DisplayAs { get; set; }
    }
}
