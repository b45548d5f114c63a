/*
 * Status named "Changed" with priority 200 that Parameter and Attribute assign on user edits;
 * Equals compares names, so all instances are equal.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public sealed class EditedStatus : IStatus
    {
        public string Name => "Changed";
        public string Description => "Changed description";
        public int Priority => 200;
        public Bitmap Image => Icons16Pixel.EditedStatus;

        public bool Equals(IStatus other)
        {
            return Name == other?.Name;
        }
    }
}
