/*
 * Sends usage events and exception reports to Google Analytics through the
 * GoogleMeasurementProtocol request factory. Setup must run first, because it creates the factory
 * and client id that every other method reads. Setup also posts an opening event and, unless the
 * saved setting says it was already done, starts a one-time batch of system facts: OS, CPU,
 * application version, runtime version and screen sizes. Each fact is posted on its own task, and
 * the setting is saved as done only when all five tasks finish without error, so a failed batch
 * runs again on a later Setup.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Configurer.CommonObjects.Properties;
using GoogleMeasurementProtocol;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.EventTracking;
using GoogleMeasurementProtocol.Parameters.Exceptions;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;

namespace Configurer.CommonObjects.Analytics
{
    public class GoogleAnalytics : IAnalytics
    {
        /// <summary>
        /// Created in Setup. Every send method calls CreateRequest on it, so calling one before
        /// Setup has assigned it throws NullReferenceException.
        /// </summary>
        private GoogleAnalyticsRequestFactory _factory;
        /// <summary>
        /// Identifies this machine and user to the analytics service. It is derived once in Setup
        /// and passed with every post.
        /// </summary>
        private ClientId _clientId;
        
        public void Setup()
        {
            // An exception thrown before the assignments below leaves _factory or _clientId unset
            // for the later send methods.
            try
            {
                string trackingId = "UA-XXXXXXXXX-X";

                _factory = new GoogleAnalyticsRequestFactory(trackingId);

                var request = _factory.CreateRequest("event");

                // XOR mixes the machine and user hashes. When the two hashes are equal, the XOR
                // would give 0 (for example 5 ^ 5 = 0), so the machine hash alone is used instead.
                int id = Environment.MachineName.GetHashCode() != Environment.UserName.GetHashCode() 
                    ? Environment.MachineName.GetHashCode() ^ Environment.UserName.GetHashCode() 
                    : Environment.MachineName.GetHashCode();

                _clientId = new ClientId(id.ToString());

                // The task is not awaited, so Setup continues at once, and an error from the send
                // itself ends up on that task rather than in the catch below.
                request.PostAsync(_clientId);

                // Only SendInitialSystemData sets this flag, after all its posts succeed, so the
                // batch starts on each Setup until one full run completes.
                if (!Settings.Default.GoogleAnalyticsInitialInfoSet)
                    SendInitialSystemData();
            }
            catch (Exception e)
            {
                //Ignore any exeption from analytics
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// The category goes into both the label and the category, and data becomes the action.
        /// Because the post is awaited, the caller sees send failures.
        /// </summary>
        public async Task SendEventAsync(string category, string data)
        {
            var request = _factory.CreateRequest("event");
            request.Parameters.Add(new EventLabel(category));
            request.Parameters.Add(new EventCategory(category));
            request.Parameters.Add(new EventAction(data));

            await request.PostAsync(_clientId);
        }

        public void SendExceptionInfo(Exception e)
        {
            var request = _factory.CreateRequest("exception");
            
            // The description holds the exception's text, followed by the inner exception's text
            // when one exists. The post below is not awaited.
            var sb = new StringBuilder();
            sb.AppendLine(e.ToString());

            if (e.InnerException != null)
                sb.AppendLine(e.InnerException.ToString());

            string data = sb.ToString();

            request.Parameters.Add(new ExceptionDescription(data));

            request.PostAsync(_clientId);
        }

        private void SendInitialSystemData()
        {
            // Five independent tasks, one for each fact, started with Task.Factory.StartNew. Each
            // task blocks on a synchronous Post.
            var taskOs = Task.Factory.StartNew(PostOperatingSystemRequest);
            var taskCpu = Task.Factory.StartNew(PostCpuRequest);
            var taskAppVersion = Task.Factory.StartNew(PostAppVersionRequest);
            var taskFrameworkVersion = Task.Factory.StartNew(PostFrameworkVersionRequest);
            var taskScrenInfo = Task.Factory.StartNew(PostScreensInfo);

            var allTasks = new[] { taskOs, taskCpu, taskAppVersion, taskFrameworkVersion, taskScrenInfo };

            // The empty ContinueWhenAll continuation runs however the five tasks end, and it
            // completes normally, so the follow-up runs. The status check inside the follow-up
            // keeps the flag unset if any task faulted, for example when a post or the CPU query
            // threw.
            Task.Factory.ContinueWhenAll(allTasks, delegate { } )
                .ContinueWith(delegate(Task onCompletedTask)
                {
                    if (allTasks.All(t => t.Status == TaskStatus.RanToCompletion))
                    {
                        // Saving the flag stops Setup from starting the batch again on later runs.
                        Settings.Default.GoogleAnalyticsInitialInfoSet = true;
                        Settings.Default.Save();
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void PostOperatingSystemRequest()
        {
            var request = _factory.CreateRequest("event");
            request.Parameters.Add(new EventLabel("OS"));
            request.Parameters.Add(new EventCategory("OS"));
            request.Parameters.Add(new EventAction(Environment.OSVersion.VersionString));

            request.Post(_clientId);
        }

        private void PostCpuRequest()
        {
            var request = _factory.CreateRequest("event");

            // Queries WMI for processors and uses only the first result's Name. If the query
            // returns nothing, the request is posted with no label, category or action.
            using (var mos = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
            {
                foreach (var mo in mos.Get())
                {
                    string cpuValue = mo["Name"].ToString();

                    request.Parameters.Add(new EventLabel("CPU"));
                    request.Parameters.Add(new EventCategory("CPU"));
                    request.Parameters.Add(new EventAction(cpuValue));

                    break;
                }
            }

            request.Post(_clientId);
        }

        private void PostAppVersionRequest()
        {
            var request = _factory.CreateRequest("event");
            request.Parameters.Add(new EventLabel("Version"));
            request.Parameters.Add(new EventCategory("Version"));
            // The version reported is that of the process's entry assembly, not of this library.
            request.Parameters.Add(new EventAction(Assembly.GetEntryAssembly().GetName().Version.ToString()));

            request.Post(_clientId);
        }

        private void PostFrameworkVersionRequest()
        {
            var request = _factory.CreateRequest("event");
            request.Parameters.Add(new EventLabel("DotNet"));
            request.Parameters.Add(new EventCategory("DotNet"));
            request.Parameters.Add(new EventAction(GetRunningFrameworkVersion()));

            request.Post(_clientId);
        }

        private void PostScreensInfo()
        {
            // Sends one event per attached screen, with the action formatted as width x height.
            // For example, a 1920 by 1080 screen gives 1920x1080.
            foreach (var screen in Screen.AllScreens)
            {
                var request = _factory.CreateRequest("event");
                request.Parameters.Add(new EventLabel("ScreenResolution"));
                request.Parameters.Add(new EventCategory("ScreenResolution"));
                request.Parameters.Add(new EventAction($"{screen.Bounds.Width}x{screen.Bounds.Height}"));

                request.Post(_clientId);
            }
        }

        private static string GetRunningFrameworkVersion()
        {
            // Reads the file version attribute of the assembly that defines object, which is the
            // runtime's core library. If the attribute is missing, it falls back to
            // Environment.Version.
            return typeof(Object)
                .Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)
                .OfType<AssemblyFileVersionAttribute>()
                .FirstOrDefault()?.Version ?? Environment.Version.ToString();
        }
    }
}
