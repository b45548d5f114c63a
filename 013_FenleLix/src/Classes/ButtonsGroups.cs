/*
 * Names the seven groups into which the application's buttons are sorted.
 */
namespace FenleLix.Classes
{
    public enum ButtonsGroups
    {
        Device,
        Parameters,
        Functions,
        Gateway,
        Update,
        Info,
        Project
    }
}
