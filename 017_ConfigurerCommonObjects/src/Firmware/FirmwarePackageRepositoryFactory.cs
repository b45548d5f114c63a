/*
 * Creates a NuGet repository for firmware packages, using the configured default address when the
 * given one is null or empty.
 */
using NuGet;

namespace Configurer.CommonObjects.Firmware
{
    public static class FirmwarePackageRepositoryFactory
    {
        public static IPackageRepository GetInstance(string packageRepositoryAddress = "")
            => PackageRepositoryFactory.Default.CreateRepository(string.IsNullOrEmpty(packageRepositoryAddress) ? Jalmenex.Configuration.Default.FirmwarePackageRepositoryAddress : packageRepositoryAddress);

    }
}
