/*
 * Lists the purposes a plugin can declare. Default is the only one defined.
 */
namespace Configurer.CommonObjects.Plugin
{
    public enum PluginPurpose
    {
        Default
    }
}
