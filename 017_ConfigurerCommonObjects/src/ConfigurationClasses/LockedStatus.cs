using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    /// <summary>
    /// Device locked by its password; ranked before every other status.
    /// </summary>
    public sealed class LockedStatus : IStatus
    {
        public string Name => "Locked";
        public string Description => "Locked description";
        public int Priority => 50;
        public Bitmap Image => Icons16Pixel.PasswordEdit;

        public bool Equals(IStatus other)
        {
            return Name == other?.Name;
        }
    }
}
