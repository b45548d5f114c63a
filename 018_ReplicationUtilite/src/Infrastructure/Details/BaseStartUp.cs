/*
 * Base for the application's startup variants: it holds the serial port, device, transmitter
 * singleton and resource repository that a derived Run works with. Command-line arguments can
 * reconfigure the shared port before Run. Dispose guards a virtual cleanup hook so subclasses
 * release their own objects at most once.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.Factories;

namespace ReplicationUtilite.Infrastructure.Details
{
	internal abstract class BaseStartUp : IDisposable
	{
		protected readonly IResourcesRepository _resourceLoader;
		protected readonly SerialPort _serialPort;
		protected readonly TransmitterLazySingleton _transmitterSingleton;
		protected readonly Device _device;
		protected readonly VerifyDeviceService _verificationDeviceController;

		private bool _disposed;

		internal abstract void Run();

		protected BaseStartUp(SerialPort serialPort, Device device, TransmitterLazySingleton transmitterSingleton, IResourcesRepository resourceRepo) {
			_resourceLoader = resourceRepo;
			_serialPort = serialPort;
			_device = device;
			_transmitterSingleton = transmitterSingleton;
			// The verification service is built here from the resource repository and two
			// identification readers, so every subclass shares one instance.
			_verificationDeviceController = new VerifyDeviceService(resourceRepo, new ReadDeviceIdentificationService(),
				new ReadJalmenexDeviceIdentificationService());
		}

		/// <summary>
		/// Only arguments that split into exactly two parts on ':' are used; "-PortName:COM3"
		/// becomes command "PORTNAME" and value "COM3", while "a:b:c" or "verbose" are skipped.
		/// </summary>
		internal void AplySerialPortSettings(IEnumerable<string> commandArguments) {
			int baudRate;
			foreach (var arg in commandArguments.Select(item => item.Split(':')).Where(item => item.Length == 2)
				.Select(item => new { Command = item[0], Value = item[1] })) {
				// Leading '-', '\' and '/' are stripped and case folded, so "/baudrate" and
				// "--BaudRate" match the same case.
				string str = arg.Command.TrimStart('-', '\\', '/').ToUpperInvariant();
				switch (str) {
					case "PORTNAME":
						_serialPort.PortName = arg.Value;
						break;
					case "BAUDRATE":
						// A value that is not an integer, such as "fast", sets 9600 rather than
						// leaving the port's current rate.
						_serialPort.BaudRate = int.TryParse(arg.Value, out baudRate) ? baudRate : 9600;
						break;
				}
			}
		}

		protected virtual void DisposeObjects() {

		}

		#region IDisposable

		public void Dispose() {
			if (_disposed)
				return;
			// The flag is set only after the hook returns, so an exception thrown from
			// DisposeObjects lets a later Dispose call run it again.
			DisposeObjects();
			_disposed = true;
		}

		#endregion

	}
}
