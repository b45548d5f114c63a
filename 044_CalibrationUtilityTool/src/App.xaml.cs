using System;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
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
            var info = HandOver.Read(e.Args.Length > 0 ? e.Args[0] : Default.AdjustmentToolParameterFilePath);
            if (!string.IsNullOrEmpty(info.Culture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(info.Culture);
            }

            var device = await HandOver.ConnectAsync(info);
            var data = Path.Combine(Default.ProgramDataPath, Default.AdjustmentAppDataPath);
            var plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Default.PluginFolderPath);
            Directory.CreateDirectory(plugins);
            var calibrator = ViewModelSource.Create(() => new CalibratorViewModel(device, Path.Combine(data, "Cases"),
                Path.Combine(data, "Maps"), new DirectoryCatalog(plugins)));
            MainWindow = new MainWindow {DataContext = calibrator};
            MainWindow.Show();
        }
    }
}
