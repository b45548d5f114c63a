/*
 * Creates plugin objects for a project and host, optionally tied to an element, and gives the
 * plugin's name and purpose.
 */
using Configurer.CommonObjects.Host;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Plugin
{
    public interface IPluginFactory
    {
        string PluginName { get; }
        PluginPurpose PluginPurpose { get; }

        IPluginObject GetNewPluginObject(Project project, IHost host, object element = null);
    }
}
