/*
 * Exposes an element's type and desired view, both taken from the configuration classes, for
 * template selection.
 */
namespace FenleLix.InfrastructureLayer.Adapters.TemplateSelectors
{
    public interface ITemplateElement
    {
        Configurer.CommonObjects.ConfigurationClasses.ElementType ElementType { get; }
        
        Configurer.CommonObjects.ConfigurationClasses.ElementDesiredView DesiredView { get; }
    }

}
