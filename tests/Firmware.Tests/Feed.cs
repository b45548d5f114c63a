using System;
using System.Collections.Generic;
using System.IO;
using Jalmenex.Configuration;
using NuGet;

namespace Firmware.Tests
{
    /// <summary>
    /// The firmware feed of a test: a NuGet package folder that the feed setting
    /// (033 Settings.FirmwarePackageRepositoryAddress) points at, and the configurations already
    /// installed on this computer.
    /// </summary>
    internal static class Feed
    {
        static Feed()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Configurer).TypeHandle);
        }

        /// <summary>
        /// A new, empty feed folder, the setting pointed at it, and new folders for the firmware
        /// downloaded from it.
        /// </summary>
        public static string New()
        {
            var folder = Path.Combine(Configurer.Root, "Feed", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Jalmenex.Configuration.Properties.Settings.Default.FirmwarePackageRepositoryAddress = folder;
            typeof(Default).GetField(nameof(Default.AutoDetectionFirmwareFilesPath)).SetValue(null, Path.Combine(folder, "Firmware", "AutoDetection"));
            typeof(Default).GetField(nameof(Default.JalmenexFirmwareFilesPath)).SetValue(null, Path.Combine(folder, "Firmware", "Jalmenex"));
            return folder;
        }

        /// <summary>
        /// A package as the update server offers it: owned by the configurer, tagged with the
        /// protocol, holding version\name.owencfg (and the files it names) and any firmware file.
        /// </summary>
        public static void Add(string feed, string tag, string title, Guid id, string version, string name, IDictionary<string, byte[]> files = null) =>
            Add(feed, tag, title, id.ToString(), version, name, files);

        public static void Add(string feed, string tag, string title, string id, string version, string name, IDictionary<string, byte[]> files = null)
        {
            var builder = new PackageBuilder {Id = id, Version = new SemanticVersion(version), Title = title, Description = name, Summary = name};
            builder.Authors.Add("Jalmenex");
            builder.Owners.Add("FenleLix");
            builder.Tags.Add(tag);
            var temporary = Path.Combine(Configurer.Root, "Packing", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temporary);
            void File(string path, byte[] content)
            {
                var source = Path.Combine(temporary, Path.GetFileName(path));
                System.IO.File.WriteAllBytes(source, content);
                builder.Files.Add(new PhysicalPackageFile {SourcePath = source, TargetPath = path});
            }

            File(Path.Combine(version, name + ".owencfg"), Configuration(Guid.TryParse(id, out var guid) ? guid : Guid.Empty, name, version));
            foreach (var file in files ?? new Dictionary<string, byte[]>())
                File(file.Key.Contains("/") ? file.Key : Path.Combine(version, file.Key), file.Value);
            using (var stream = System.IO.File.Create(Path.Combine(feed, $"{id}.{version}.nupkg")))
                builder.Save(stream);
        }

        /// <summary>An installed Mx configuration in group\model\version, as the auto-detection plug-in reads it.</summary>
        public static void Installed(string group, string model, Guid id, string version, string name)
        {
            var folder = Path.Combine(Default.AutoDetectionDevicesConfigurationPath, group, model, version);
            Directory.CreateDirectory(folder);
            System.IO.File.WriteAllBytes(Path.Combine(folder, name + ".owencfg"), Configuration(id, name, version));
        }

        private static byte[] Configuration(Guid id, string name, string version) =>
            System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                $"<Package UniqueId=\"{id}\" Name=\"{name}\" Version=\"{version}\" Path=\"program.bin\" Hash=\"hash-{name}\" />\n");
    }
}
