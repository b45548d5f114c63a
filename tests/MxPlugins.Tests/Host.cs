using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Configurer.CommonObjects.CommunicationClasses;

// The connection pool and the plug-ins' settings are static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MxPlugins.Tests
{
    /// <summary>
    /// The configurer's way to the protocol plug-ins: a MEF container over its Communications folder
    /// (where the build puts them) that imports every ICommunication.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// The auto-detection folder (033's Default) is pointed at a folder of this test run before
        /// any plug-in reads it.
        /// </summary>
        public static readonly string AutoDetectionFolder = Path.Combine("/tmp/MxPlugins.Tests", Guid.NewGuid().ToString("N"), "AutoDetection");

        /// <summary>The package every plug-in finds: the image of the device stand-ins.</summary>
        public const string PackageName = "MX-210 v1.04";
        public static readonly Guid PackageId = Guid.NewGuid();
        public static readonly string PackageProgram;

        static Host()
        {
            typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath))
                .SetValue(null, AutoDetectionFolder);
            PackageProgram = AddPackage("ModulesAI", "MX-210", "1.04", PackageName, PackageId, MxDevices.Image("Device").Program(0x0301));
        }

        /// <summary>
        /// A configuration package in group\model\version: line 2 names the program file beside it.
        /// </summary>
        public static string AddPackage(string group, string model, string version, string name, Guid id, byte[] program)
        {
            var folder = Path.Combine(AutoDetectionFolder, group, model, version);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "program.bin"), program);
            File.WriteAllLines(Path.Combine(folder, name + ".owencfg"), new[]
            {
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                $"<Package UniqueId=\"{id}\" Name=\"{name}\" Version=\"{version}\" Path=\"program.bin\" Hash=\"hash-{name}\" />"
            });
            return Path.Combine(folder, "program.bin");
        }

        public static string CommunicationsFolder
        {
            get
            {
                // bin/<configuration>/net48 of this test; the configurer's output has the same shape.
                var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var folder = output;
                while (!File.Exists(Path.Combine(folder.FullName, "FenleLix.slnx")))
                    folder = folder.Parent;
                return Path.Combine(folder.FullName, "013_FenleLix", "bin", output.Parent.Name, output.Name,
                    Jalmenex.Configuration.Default.CommunicationFolderPath);
            }
        }

        public static T Get<T>() where T : ICommunication
        {
            var container = new CompositionContainer(new DirectoryCatalog(CommunicationsFolder, "MxCommunication*.dll"));
            return container.GetExportedValues<ICommunication>().OfType<T>().Single();
        }

        /// <summary>
        /// What the user types into a plug-in's view goes to the view model the plug-in holds.
        /// </summary>
        public static T ViewModel<T>(object communication, string field)
        {
            return (T) communication.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(communication);
        }
    }
}
