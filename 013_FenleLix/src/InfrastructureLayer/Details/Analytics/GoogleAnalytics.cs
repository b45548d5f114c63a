/*
 * Sends usage analytics through the Measurement Protocol. Setup derives a client id from the
 * machine and user names, posts a "Client" event and, once per settings store, a batch of
 * system-info events. SendEventAsync and SendExceptionInfoAsync then post further hits under the
 * same id. Every request comes from one shared factory and is posted with _clientId, which is
 * assigned only in Setup, so Setup must finish before the other sends carry an id.
 */
using GoogleMeasurementProtocol;
using GoogleMeasurementProtocol.Parameters.EventTracking;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.InfrastructureLayer.Details.Services;
using FenleLix.Properties;
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace FenleLix.InfrastructureLayer.Details.Analytics
{
    public class GoogleAnalytics : IAnalytics
    {
        private readonly GoogleAnalyticsRequestFactory _factory;
        /// <summary>
        /// Not readonly because Setup fills it in rather than the constructor; it stays null until
        /// Setup has run.
        /// </summary>
        private ClientId _clientId; 

        public GoogleAnalytics()
        {
            var encodedAddress = Encoding.UTF8.GetBytes("GA_TRACKING_ID_PLACEHOLDER");
            var decodedAddress = Encoding.UTF8.GetString(encodedAddress);
            // The factory is created once here and produces every request this class posts.
            _factory = new GoogleAnalyticsRequestFactory(decodedAddress);
        }

        public async Task Setup()
        {
            try
            {
                IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

                request.Parameters.Add(new EventCategory("Client"));
                request.Parameters.Add(new EventAction("Client"));

                // XOR mixes both name hashes into one int. When the two hashes are equal the XOR
                // would be 0, so the machine hash is used alone. Example: hashes 5 and 3 give 6,
                // while 7 and 7 give 7 instead of 0.
                var hashSet = Environment.MachineName.GetHashCode() != Environment.UserName.GetHashCode() ? Environment.MachineName.GetHashCode() ^ Environment.UserName.GetHashCode() : Environment.MachineName.GetHashCode();

                _clientId = new ClientId(hashSet.ToString());
                await request.PostAsync(_clientId);
                // Runs after the Client hit, so the system-info events reuse the id just assigned.
                await SendInitialSystemData();
            }
            catch (Exception e)
            {
                // Any failure in the id, the posts or the settings save is only written to the
                // console, so Setup never throws to its caller. A failure before the flag is saved
                // leaves the flag false, so the system data is sent again on the next Setup.
                Console.WriteLine(e);
            }
        }

        public async Task SendEventAsync(string category, string data)
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

            // Label and category both take the category text and the action carries the data. For
            // example, ("Theme", "Dark") posts label Theme, category Theme and action Dark.
            request.Parameters.Add(new EventLabel(category));
            request.Parameters.Add(new EventCategory(category));
            request.Parameters.Add(new EventAction(data));

            await request.PostAsync(_clientId);
        }

        public async Task SendExceptionInfoAsync(Exception e)
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("exception");

            var builder = new StringBuilder();
            // The description is the exception's text, followed on a new line by its inner
            // exception's text when there is one.
            builder.AppendLine(e.ToString());
            if (e.InnerException != null)
            {
                builder.AppendLine(e.InnerException.ToString());
            }
            var str = builder.ToString();

            request.Parameters.Add(new GoogleMeasurementProtocol.Parameters.Exceptions.ExceptionDescription(str));
            await request.PostAsync(_clientId);
        }

        private async Task SendInitialSystemData()
        {
            // The flag persists in application settings, so the five posts run once per settings
            // store rather than once per launch. It is set and saved only after every post
            // completes, so an exception midway leaves it false.
            if (Settings.Default.GoogleAnalyticsInitialInfoSet)
                return;

            // The posts run one after another, each awaited before the next starts.
            await PostOperatingSystemRequestAsync();
            await PostCpuRequestAsync();
            await PostAppVersionRequestAsync();
            await PostFrameworkVersionRequestAsync();
            await PostScreensInfoAsync();

            Settings.Default.GoogleAnalyticsInitialInfoSet = true;
            Settings.Default.Save();
        }

        private async Task PostOperatingSystemRequestAsync()
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventLabel("OS"));
            request.Parameters.Add(new EventCategory("OS"));
            // ReSharper disable once AssignNullToNotNullAttribute
            request.Parameters.Add(new EventAction(SystemInfoService.GetOsVersion()));

            await request.PostAsync(_clientId);
        }

        private async Task PostCpuRequestAsync()
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventLabel("CPU"));
            request.Parameters.Add(new EventCategory("CPU"));
            // ReSharper disable once AssignNullToNotNullAttribute
            request.Parameters.Add(new EventAction(SystemInfoService.GetCpuName()));

            await request.PostAsync(_clientId);
        }

        private async Task PostAppVersionRequestAsync()
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventLabel("Version"));
            request.Parameters.Add(new EventCategory("Version"));
            // If there is no entry assembly, the null-conditional chain yields null and
            // EventAction receives null.
            request.Parameters.Add(new EventAction(Assembly.GetEntryAssembly()?.GetName().Version.ToString()));

            await request.PostAsync(_clientId);
        }

        private async Task PostFrameworkVersionRequestAsync()
        {
            IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventLabel("DotNet"));
            request.Parameters.Add(new EventCategory("DotNet"));
            // ReSharper disable once AssignNullToNotNullAttribute
            request.Parameters.Add(new EventAction(SystemInfoService.GetFrameworkVersion()));

            await request.PostAsync(_clientId);
        }

        private async Task PostScreensInfoAsync()
        {
            var screenResolutions = SystemInfoService.GetScreensResolution();
            // One hit is posted per screen; a 1920 by 1080 screen posts action "1920x1080". With
            // no screens, no hit is posted.
            foreach (var screenResolution in screenResolutions)
            {
                var width = screenResolution.width;
                var height = screenResolution.height;

                IGoogleAnalyticsRequest request = _factory.CreateRequest("event");

                request.Parameters.Add(new EventLabel("screenResolution"));
                request.Parameters.Add(new EventCategory("screenResolution"));
                request.Parameters.Add(new EventAction($"{width}x{height}"));

                await request.PostAsync(_clientId);
            }
        }
    }
}
