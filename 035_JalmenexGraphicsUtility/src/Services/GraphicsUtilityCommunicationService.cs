/*
 * Runs a named pipe server for the chart application, and launches that application and brings it
 * forward. Start attaches the server event handlers and starts the server. OpenChart launches or
 * reuses the chart process and queues a first request; ClientConnected sends the queued requests
 * once a client connects, then empties the queue. SendMessage turns each request into JSON through
 * the messaging service and writes it to the pipe, while the flags set by the event handlers gate
 * ActivateChart.
 */
namespace Jalmenex.GraphicsUtility.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Jalmenex.Common.Tools.Logging;
    using Jalmenex.GraphicsUtility.Communication;
    using Jalmenex.GraphicsUtility.Models;
    using Jalmenex.GraphicsUtility.Properties;

    public class GraphicsUtilityCommunicationService : IGraphicsUtilityCommunicationService
    {
        /// <summary>
        /// Win32 call requesting that the window become the foreground window; false means the
        /// request was refused.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Win32 call setting the show state without waiting; showNormal (1) restores a minimized
        /// window.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        private const int showNormal = 1;
        /// <summary>
        /// Name of the pipe; a client must open the same name to reach this server.
        /// </summary>
        private const string serverName = "fenleLix";
        private const string processName = "GraphicsUtility.App";
        /// <summary>
        /// Exists from construction but stays idle until Start attaches the handlers and starts it.
        /// </summary>
        private readonly IServer server = new NamedPipeServer(serverName);
        private bool serverStarted;
        /// <summary>
        /// True from ClientConnected until Disconnected; ActivateChart does nothing while it is
        /// false.
        /// </summary>
        private bool clientConnected;
        /// <summary>
        /// Requests waiting for a client; OpenChart appends, and ClientConnected sends them in
        /// order and then replaces the list.
        /// </summary>
        private List<GraphicsCommunicationModelBase> initialMessages = new List<GraphicsCommunicationModelBase>();
        private Type _type = typeof(GraphicsUtilityCommunicationService);
        private readonly IGraphicsUtilityMessagingService graphicsUtilityMessagingService = new GraphicsUtilityMessagingService();

        /// <summary>
        /// The request is resolved to JSON first, so a model with no resolver throws before
        /// anything is logged or sent; errors from server.Send reach the caller.
        /// </summary>
        public async Task SendMessage(GraphicsCommunicationModelBase data)
        {
            var message = graphicsUtilityMessagingService.GetMessageToGraphics(data);
            JalmenexLogging.LogInfoMessage(_type, nameof(SendMessage),
                $"about to send data to chart {message}", string.Empty);

            await server.Send(message);
            JalmenexLogging.LogInfoMessage(_type, nameof(SendMessage),$"data sent to chart {message}", string.Empty);
        }
        


        public void Start()
        {
            try
            {
                // Handlers are attached before server.Start so events raised during start are not
                // missed; any exception is logged and not rethrown.
                server.ServerStarted += ServerStarted;
                server.ClientConnected += ClientConnected;
                server.MessageReceived += MessageReceived;
                server.Disconnected += Disconnected;
                JalmenexLogging.LogInfoMessage(_type, nameof(Start),"About to start named pipe server", DateTime.Now.ToString());
                server.Start();
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(_type, nameof(Start),"Error while starting named pipe server", e);
            }
        }

        private void ServerStarted(object sender, EventArgs e)
        {
            var caller = nameof(ServerStarted);
            Console.WriteLine("Server started.");
            serverStarted = true;
            JalmenexLogging.LogInfoMessage(_type, caller, "Named pipe server started", DateTime.Now.ToString());
        }

        /// <summary>
        /// async void handler: each send is awaited in turn so queued requests keep their order,
        /// and each failure is logged so one bad request does not stop the rest.
        /// </summary>
        private async void ClientConnected(object sender, EventArgs e)
        {
            var caller = nameof(ClientConnected);
            Console.WriteLine("Client connected.");
            JalmenexLogging.LogInfoMessage(_type, caller, "Client connected to named pipe server", DateTime.Now.ToString());
            // Set before draining the queue, so IsConnected already reports true while queued
            // requests go out.
            clientConnected = true;

            foreach (var initialMessage in initialMessages)
            {
                try
                {
                    await SendMessage(initialMessage);
                }
                catch (Exception ex)
                {
                    JalmenexLogging.LogErrorException(_type, caller, "Error while sending queued message to chart", ex);
                }
            }

            // The queue is emptied only after every queued message has been attempted.
            initialMessages = new List<GraphicsCommunicationModelBase>();
        }
        
        private void MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Console.WriteLine("Message received. " + e.Message);
        }

        /// <summary>
        /// Waits for the next client so the chart can reconnect; that connection sets the flag
        /// again and sends anything queued meanwhile.
        /// </summary>
        private void Disconnected(object sender, EventArgs e)
        {
            Console.WriteLine("Client disconnected.");
            server.BeginWaitForConnection();
            clientConnected = false;
        }

        public bool IsStarted()
        {
            return serverStarted;
        }

        public bool IsConnected()
        {
            return clientConnected;
        }
        
        /// <summary>
        /// All three checks must pass: the setting is on, the chart executable exists, and the OS
        /// is Windows 10 or 11.
        /// </summary>
        public bool IsEnabled()
        {
            return GetSettings().GraphicsUtilityEnabled && IsChartExeExist() && IsAllowedOS();
        }

        public bool IsAllowedOS()
        {
            var osToCheckTheseFeatureCompatibility = new HashSet<string> { "windows 10", "windows 11" };
            var currentOsDescription = RuntimeInformation.OSDescription.Trim().ToLower();
            
            // Case-insensitive substring match: a description such as "Microsoft Windows
            // 10.0.19045" lowercases to text containing "windows 10" and passes.
            return osToCheckTheseFeatureCompatibility.Any(s => currentOsDescription.Contains(s.Trim().ToLower()));
        }

        /// <summary>
        /// Returns false without launching when the executable is missing, and returns false after
        /// logging the request as JSON if anything throws.
        /// </summary>
        public bool OpenChart(GraphicsCommunicationModelBase initialMessage)
        {
            try
            {
                var fileName = GetChartExecutableFilePath();

                if (!IsFileExist(fileName))
                {
                    return false;
                }
                Execute(fileName);

                // Queued, not sent: only ClientConnected drains this list.
                initialMessages.Add(initialMessage);

                return true;
            }
            catch (Exception e)
            {
                var messageString = JsonConvert.SerializeObject(initialMessage);
                JalmenexLogging.LogErrorException(_type, nameof(OpenChart), messageString, e);

                return false;
            }
        }

        /// <summary>
        /// Scans every process and returns the first whose name equals processName exactly, or null
        /// when none does.
        /// </summary>
        private Process GetChartProcess()
        {
            var processes = Process.GetProcesses();

            return processes.FirstOrDefault(p => p.ProcessName.Equals(processName));
        }

        private bool IsChartExeExist()
        {
            return IsFileExist(GetChartExecutableFilePath());
        }

        private void ActivateProcess()
        {
            var process = GetChartProcess();
            
            ActivateProcess(process);
        }


        /// <summary>
        /// Launches the chart only when no matching process runs, then brings the found or new
        /// process forward; failures are logged, not thrown.
        /// </summary>
        private void Execute(string fileName)
        {
            try
            {
                var process = GetChartProcess();

                if (process == null)
                {
                    process = new Process();
                    process.StartInfo.FileName = fileName;
                    process.StartInfo.UseShellExecute = true;

                    // The chart gets the current culture name, e.g. "en-US", as its only
                    // command-line argument.
                    var culture = CultureInfo.CurrentCulture.Name;
                    process.StartInfo.Arguments = culture;

                    process.Start();
                }

                ActivateProcess(process);
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(_type, nameof(Execute), fileName, e);
            }
        }

        public void ActivateChart()
        {
            if (!IsEnabled() || !IsStarted() || !IsConnected())
            {
                return;
            }

            var process = GetChartProcess();
            ActivateProcess(process);
        }

        /// <summary>
        /// Does nothing for null; otherwise requests the foreground first and then restores the
        /// window to its normal state.
        /// </summary>
        private void ActivateProcess(Process proc)
        {
            if (proc == null)
            {
                return;
            }

            SetForegroundWindow(proc.MainWindowHandle);
            ShowWindowAsync(proc.MainWindowHandle, showNormal);
        }

        private static bool IsFileExist(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// The configured path is taken relative to the app base directory; Path.Combine returns an
        /// absolute setting value unchanged.
        /// </summary>
        private static string GetChartExecutableFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetSettings().ChartExecutablePath);
        }

        private static Settings GetSettings()
        {
            return Settings.Default;
        }
    }
}
