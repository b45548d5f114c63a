/*
 * NuGet zip package opened from a file, with a separately settable PackagePath.
 */
using NuGet;

namespace Configurer.CommonObjects.Firmware
{
    public class LocalPackage : ZipPackage
    {
        public string PackagePath { get; set; }

        public LocalPackage(string filePath) : base(filePath) { }

    }
}
