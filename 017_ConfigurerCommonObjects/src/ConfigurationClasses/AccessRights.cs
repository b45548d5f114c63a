/*
 * Lists the access levels an element can have, from read-write through expert, constructive and
 * command execution.
 */
namespace Configurer.CommonObjects.ConfigurationClasses
{
    public enum AccessRights
    {
        ReadWrite,
        Read,
        Write,
        None,
        Expert,
        Constructive,
        ParentEditInProjectModeOnly,
        ExecuteCommand
    }
}
