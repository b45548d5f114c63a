// Stand-in for Prism's Microsoft.Practices.Prism.MefExtensions.MefBootstrapper: builds the MEF catalog
// and container, then creates and initialises the shell.
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        /// <summary>
        /// Runs the steps in order: catalog, container, shell; the shell is initialised only when one is created.
        /// </summary>
        public void Run()
        {
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            Shell = CreateShell();
            if (Shell != null)
                InitializeShell();
        }

        protected virtual AggregateCatalog CreateAggregateCatalog() => new AggregateCatalog();

        protected virtual void ConfigureAggregateCatalog() { }

        protected virtual CompositionContainer CreateContainer() => new CompositionContainer(AggregateCatalog);

        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue(AggregateCatalog);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }
    }
}
