using System.ComponentModel.Composition;
using WatchCommonAccessLibrary;
using WatchModule.DevExpressControls.ViewModels;

namespace WatchModule.DevExpressControls
{
    /// <summary>
    /// The watch plug-in, found by the configurer's MEF catalogue in its Plugins folder.
    /// </summary>
    [Export(typeof(IWatchModule))]
    public class WatchPlugin : IWatchModule
    {
        public IWatch CreateNewWatch()
        {
            return new Watch(new WatchListViewModel());
        }
    }
}
