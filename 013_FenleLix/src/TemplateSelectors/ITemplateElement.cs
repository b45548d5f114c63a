/*
 * Exposes an element's type and its desired view, which template selection can read.
 */
using Configurer.CommonObjects.ConfigurationClasses;

namespace FenleLix.TemplateSelectors
{
    public interface ITemplateElement
    {
        ElementType ElementType { get; }
        ElementDesiredView DesiredView { get; }
    }
}
