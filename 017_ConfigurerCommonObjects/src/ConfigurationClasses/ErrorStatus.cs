/*
 * Status named "Error" with priority 100 that Parameter assigns when validation fails; Equals
 * compares names, so every instance equals another.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public sealed class ErrorStatus : IStatus
    {
        public string Name => "Error";
        public string Description => "Error description";
        public int Priority => 100;
        public Bitmap Image => Icons16Pixel.ErrorStatus;

        public bool Equals(IStatus other)
        {
            return Name == other?.Name;
        }
    }
}
