/*
 * Status named "Warning Status" with priority 150 and a 16-pixel icon; Equals compares names only,
 * so any two instances are equal.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public sealed class ConflictStatus : IStatus
    {
        public string Name => "Warning Status";
        public string Description => "Warning";
        public int Priority => 150;
        public Bitmap Image => Icons16Pixel.ConflictStatus;

        public bool Equals(IStatus other)
        {
            return Name == other?.Name;
        }
    }
}
