/*
 * Reports analytics through Yandex.Metrica. The constructor points the library at the configured
 * data folder, activates it and derives a client id from the machine and user names. Setup sends
 * the id and system-info events once per settings store, and every event is wrapped in a
 * YandexAnalyticsEvent carrying that id.
 */
using Jalmenex;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.InfrastructureLayer.Details.Services;
using FenleLix.Properties;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Yandex.Metrica;
using Configuration = Jalmenex.Configuration;

namespace FenleLix.InfrastructureLayer.Details.Analytics
{
    public class YandexAnalytics : IAnalytics
    {
        private readonly string _clientId;

        public YandexAnalytics()
        {
            YandexMetricaFolder.SetCurrent(Configuration.Default.AnalyticsDataPath);
            YandexMetrica.Activate("YANDEX_METRICA_API_KEY_PLACEHOLDER");

            // Unlike GoogleAnalytics there is no guard for equal hashes: 7 ^ 7 = 0, so equal
            // hashes make the id "0".
            _clientId = (Environment.MachineName.GetHashCode() ^ Environment.UserName.GetHashCode()).ToString();
        }

        public async Task Setup()
        {
            // The flag is checked first, so once it is saved even the Client event is skipped.
            // There is no try/catch, so a failing event propagates out and leaves the flag
            // unsaved.
            if (Settings.Default.YandexAnalyticsInitialInfoSet)
                return;

            await SendEventAsync("Client", _clientId);
            await SendEventAsync("OS", SystemInfoService.GetOsVersion());
            await SendEventAsync("CPU", SystemInfoService.GetCpuName());
            await SendEventAsync("Version", Assembly.GetEntryAssembly()?.GetName().Version.ToString());
            await SendEventAsync("DotNet", SystemInfoService.GetFrameworkVersion());

            var screenResolutions = SystemInfoService.GetScreensResolution();
            foreach (var screenResolution in screenResolutions)
            {
                var width = screenResolution.width;
                var height = screenResolution.height;

                await SendEventAsync("ScreenResolution", $"{width}x{height}");
            }

            Settings.Default.YandexAnalyticsInitialInfoSet = true;
            Settings.Default.Save();
        }

        public async Task SendEventAsync(string category, string data)
        {
            YandexAnalyticsEvent eventInfo = new YandexAnalyticsEvent(_clientId, category, data);

            // ReportEvent is a synchronous call, so it is run on a thread-pool thread and the
            // caller only awaits its completion.
            await Task.Run(() =>
            {
                YandexMetrica.ReportEvent(eventInfo.Name, eventInfo);
            });
        }

        public async Task SendExceptionInfoAsync(Exception e)
        {
            await Task.Run(() =>
            {
                YandexMetrica.ReportUnhandledException(e);
            });
        }
    }
}
