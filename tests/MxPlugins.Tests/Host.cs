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
