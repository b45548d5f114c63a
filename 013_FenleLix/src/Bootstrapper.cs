/*
 * A Prism MEF bootstrapper. It builds the composition catalog from this assembly plus the plugin
 * and communication folders that exist, and it registers the container itself as an export. That
 * export lets MainWindowView's importing constructor receive the container. The shell is taken
 * from the container, made the application's main window and shown; App.OnStartup continues only
 * after this has happened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.MefExtensions;
using FenleLix.ViewModels;
using FenleLix.Views;

namespace FenleLix
{
    sealed class Bootstrapper : MefBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            return Container.GetExportedValue<MainWindowView>();
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();
            var aggregateCatalogs = AggregateCatalog.Catalogs;
            aggregateCatalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));

            // Folders that do not exist are filtered out, because DirectoryCatalog throws for a
            // missing directory.
            foreach (var directory in GetPluginDirectories().Where(Directory.Exists))
            {
                aggregateCatalogs.Add(new DirectoryCatalog(directory));
            }
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            // The container exports itself, which satisfies the CompositionContainer parameter of
            // MainWindowView's constructor.
            AttributedModelServices.ComposeExportedValue(Container, Container);
        }

        protected override void InitializeShell()
        {
            var window = Shell as Window;
            Application.Current.MainWindow = window;
            window.Show();
        }

        static IEnumerable<string> GetPluginDirectories()
        {
            // Relative configured paths are resolved against the current directory, which
            // App.OnStartup has already set to the program folder.
            yield return Path.GetFullPath(Jalmenex.Configuration.Default.PluginFolderPath);
            yield return Path.GetFullPath(Jalmenex.Configuration.Default.CommunicationFolderPath);
        }
    }
}
