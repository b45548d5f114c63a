using System;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using CalibrationUtilityTool.ViewModels;
using DevExpress.Mvvm.POCO;
using Jalmenex.Configuration;

namespace CalibrationUtilityTool
{
    /// <summary>
    /// The calibration tool: reads the hand-over file the configurer writes (the first argument,
    /// or the configurer's default place), connects the device it names, and shows the cases that
    /// fit it. Cases and device maps are read from the Cases and Maps folders of the tool's data
    /// folder; case editors are found by MEF in the Plugins folder beside the exe.
    /// </summary>
    public partial class App
    {
        private async void App_OnStartup(object sender, StartupEventArgs e)
        {
            // The configurer starts the tool with "-e" and, for a protected device, "-p <password>".
            var args = e.Args.ToList();
            var p = args.IndexOf("-p");
            var password = p >= 0 && p + 1 < args.Count ? args[p + 1] : string.Empty;
            var file = args.Where((a, i) => !a.StartsWith("-") && (p < 0 || i != p + 1)).FirstOrDefault();
            var info = HandOver.Read(file ?? Default.AdjustmentToolParameterFilePath);
            if (!string.IsNullOrEmpty(info.Culture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(info.Culture);
            }

            var data = Path.Combine(Default.ProgramDataPath, Default.AdjustmentAppDataPath);
            var device = await HandOver.ConnectAsync(info, password, Path.Combine(data, "Maps"));
            var plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Default.PluginFolderPath);
            Directory.CreateDirectory(plugins);
            var calibrator = ViewModelSource.Create(() => new CalibratorViewModel(device, Path.Combine(data, "Cases"),
                Path.Combine(data, "Maps"), new DirectoryCatalog(plugins)));
            MainWindow = new MainWindow {DataContext = calibrator};
            MainWindow.Show();
            // The configurer that started the tool waits on this event twice: for the window, and
            // for the end of the calibration.
            if (EventWaitHandle.TryOpenExisting("Adjustment", out var adjustment))
            {
                adjustment.Set();
                Exit += (s, a) => adjustment.Set();
            }
        }
    }
}
