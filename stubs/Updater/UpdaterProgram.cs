// Stand-in for the updater program (Updater.exe) that the configurer's "Update application"
// (013 UpdaterViewModel.StartUpdater) starts from the configurer's folder with
//   -a <update address> -p <update path> -i <process id> -v <version> -n <name> -h <history page>
//   -l <language> -c <on/off file> [-t]
// It reads -a, -p and -v and asks the update server, through 031's LoaderOfUpdates, for the update
// list (config.cfg) of the new release (<address>/<path>/NewRelease/), then for that of the running
// major.minor line (<address>/<path>/<major>.<minor>/); the first that offers updates is installed
// into its own folder (the configurer's), each text of the loader written to its console, and it
// ends. It shows no window, neither waits for nor closes the configurer and starts nothing after.
// Start: mono Updater.exe -a http://127.0.0.1:16290 -p UniversalConfigurer/Updates -v 1.0.0.0
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jalmenex.Updater;

namespace Updater
{
    public static class UpdaterProgram
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
                options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[++i] : string.Empty;
            var version = Version.Parse(options["-v"]);
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // The loader posts its texts and its end to the context it is made on, a window's thread in the real program.
            SynchronizationContext.SetSynchronizationContext(new OneAtATime());
            foreach (var release in new[] { "NewRelease", $"{version.Major}.{version.Minor}" })
            {
                var loader = new LoaderOfUpdates($"{options["-a"]}/{options["-p"]}/{release}/", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                try
                {
                    loader.LoadConfigFile(Constants.ConfigFileName);
                }
                catch (UpdaterException e)
                {
                    Console.WriteLine($"{loader.BaseAddress}: {e.Message}");
                    continue;
                }
                if (!loader.ExistUpdates(folder))
                    continue;
                Console.WriteLine($"Updating {folder} from {loader.BaseAddress}");
                var done = new ManualResetEventSlim();
                IList<Parameter> updated = null;
                loader.AllTasksCompleted += (sender, e) =>
                {
                    updated = e.List;
                    done.Set();
                };
                loader.Run(folder, new ConsoleHost());
                done.Wait();
                foreach (var parameter in updated)
                    Console.WriteLine($"{parameter.Name}: {parameter.Error ?? "updated"}");
                return updated.Any(parameter => parameter.Error != null) ? 1 : 0;
            }
            Console.WriteLine("No updates.");
            return 0;
        }

        private sealed class ConsoleHost : IHost
        {
            public void SetText(string text) => Console.WriteLine(text);
        }

        /// <summary>Runs each posted callback at once, one at a time, as a window's thread runs them in turn.</summary>
        private sealed class OneAtATime : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (this)
                    callback(state);
            }
        }
    }
}
