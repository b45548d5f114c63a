/*
 * Runs an external adjustment tool for a device connection while the main window is disabled and
 * InAdjustment is true. StartAdjustment writes the connection parameters to a JSON file through
 * SaveInfo, starts the tool with '-e' and an optional escaped password, then waits on a background
 * task for a named system event or for the tool to exit. Failures show a notification, and the
 * window, flag and event are restored in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Jalmenex.Common.Tools;
using Jalmenex.Common.Tools.Serialization;
using FenleLix.Localization.Properties;
using Interaction = CalibrationUtilityTool.Interaction;

namespace FenleLix.ViewModels
{
	internal static class CommunicationSettingsExtensions
	{
		public static Interaction.ICommunicationSettings Convert(this ICommunicationSettings data)
		{
			// This check must stay before the generic serial one if the Jalmenex type derives from
			// it.
			if (data is JalmenexCommunicationSettings serial)
				return new Interaction.SerialCommunicationSettings
				{
					Address = serial.Address,
					BaudRate = serial.BaudRate,
					Parity = serial.Parity,
					Port = serial.Port,
					DataBits = serial.DataBits,
					StopBits = serial.StopBits
				};

			if (data is SerialCommunicationSettings settings)
				return new Interaction.SerialCommunicationSettings
				{
					Address = settings.Address,
					BaudRate = settings.BaudRate,
					Parity = settings.Parity,
					Port = settings.Port,
					DataBits = settings.DataBits,
					StopBits = settings.StopBits
				};

			if (data is TcpCommunicationSettings tcp)
				return new Interaction.TcpCommunicationSettings
				{
					IpAddress = tcp.IpAddress,
					IpPort = tcp.IpPort
				};

			// Any other settings type yields null, and so does a null input, because a type
			// pattern never matches null; the saved Communication entry is then null.
			return null;
		}
	}

	[POCOViewModel]
	public class AdjustmentViewModel : ISupportParentViewModel
	{
		private static readonly IntPtr HWND_TOP = IntPtr.Zero;
		private const int SWP_NOSIZE = 0x0001;
		private const int SWP_NOMOVE = 0x0002;
		private const int SWP_SHOWWINDOW = 0x0040;

		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32")]
		private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, int flags);

		/// <summary>
		/// Wraps a process handle so its exit can be waited on together with other handles.
		/// </summary>
		private sealed class ProcessExitWaitHandle : WaitHandle
		{
			public ProcessExitWaitHandle(Process process)
			{
				// ownsHandle is false, so disposing this wrapper leaves the process handle to the
				// Process object; the handle becomes signaled once the process exits.
				SafeWaitHandle = new SafeWaitHandle(process.Handle, false);
			}
		}

		private IServiceContainer _serviceContainer;

		public bool InAdjustment { get; private set; }

		public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

		public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();

		public object ParentViewModel { get; set; }

		public AdjustmentViewModel(object parentVm)
		{
			ParentViewModel = parentVm;
		}

		private void SaveInfo(IDeviceCommunication param)
		{
			// Serializes the protocol name, the converted connection settings and the two-letter
			// UI language code to JSON, passing the info type's KnownType to the serializer.
			var file = Serialization.SerializeJson(
				new Interaction.AdjustmentParametersInfo
				{
					ProtocolName = param.ProtocolName,
					Communication = param.GetCommunicationSettings().Convert(),
					Culture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName
				}, Interaction.AdjustmentParametersInfo.KnownType);

			var fileInfo = new FileInfo(Jalmenex.Configuration.Default.AdjustmentToolParameterFilePath);

			// File.WriteAllText does not create folders, so the parent folder is created first;
			// this does nothing if the folder exists.
			Directory.CreateDirectory(fileInfo.DirectoryName);
			File.WriteAllText(Jalmenex.Configuration.Default.AdjustmentToolParameterFilePath, file);
		}

		/// <summary>
		/// Escapes a value for Windows command-line parsing inside double quotes. Backslashes
		/// before a quote are doubled and the quote becomes \", so a\"b becomes a\\\"b. Trailing
		/// backslashes are doubled, so ab\ becomes ab\\ and cannot escape the closing quote the
		/// caller appends.
		/// </summary>
		private static string EscapeArgument(string value)
		{
			var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			return Regex.Replace(escaped, @"(\\+)$", "$1$1");
		}

		public async Task StartAdjustment(IDeviceCommunication param)
		{
			// The event is named, auto-reset and created unsignaled. Any process that opens an
			// event called 'Adjustment' shares it, and each Set releases only one wait, so two
			// signals are needed to pass both waits below.
			EventWaitHandle hSync = new EventWaitHandle(false, EventResetMode.AutoReset, "Adjustment");
			try
			{
				Application.Current.MainWindow.IsEnabled = false;
				InAdjustment = true;
				SaveInfo(param);
				var arguments = "-e ";
				// The password is passed only when the device offers a password service and its
				// session password is non-empty.
				var safeAccess = param.GetService<IPasswordService>()?.CurrentSessionPassword;
				if (!string.IsNullOrEmpty(safeAccess))
					arguments += $@"-p ""{EscapeArgument(safeAccess)}"" ";

				await Task.Run(() =>
				{
					using (var adjust = Process.Start(Jalmenex.Configuration.Default.AdjustmentToolName, arguments))
					using (var exited = new ProcessExitWaitHandle(adjust))
					{
						var handles = new WaitHandle[] { hSync, exited };

						// Index 0 means the event fired first; HWND_TOP with SWP_NOSIZE and
						// SWP_NOMOVE raises the tool's window without changing its size or
						// position, so the zero coordinates are ignored. If the tool exited first,
						// its handle stays signaled and the next wait returns at once.
						if (WaitHandle.WaitAny(handles) == 0)
							SetWindowPos(adjust.MainWindowHandle, HWND_TOP, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

						// The second signal, or the tool's exit, marks the end of the adjustment;
						// waiting happens off the UI thread.
						WaitHandle.WaitAny(handles);
					}
				});
			}
			catch (Exception)
			{
				// Exceptions from SaveInfo, from starting the tool or from the wait land here; the
				// notification is created through the application dispatcher so that it runs on
				// the UI thread.
				Application.Current.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(new NotificationViewModel
					(Resources.AdjustmentLaunchError, string.Empty, false)).ShowAsync());
			}
			finally
			{
				Application.Current.MainWindow.IsEnabled = true;
				InAdjustment = false;
				hSync?.Dispose();
			}
		}
	}
}
