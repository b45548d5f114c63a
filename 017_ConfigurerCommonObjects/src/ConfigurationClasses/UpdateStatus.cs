/*
 * Status named "Update" with priority 175 and its own icon; Equals compares names only, so all
 * instances compare equal.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public sealed class UpdateStatus : IStatus
    {
        public string Name => "Update";
        public string Description => "Update description";
        public int Priority => 175;
        public Bitmap Image => Icons16Pixel.UpdateStatus;

        public bool Equals(IStatus other)
        {
            return Name == other?.Name;
        }
    }
}
