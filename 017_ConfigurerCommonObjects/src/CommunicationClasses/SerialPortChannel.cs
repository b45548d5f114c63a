/*
 * Lists the machine's serial ports as channels. GetSerialPortChannels first asks WMI for
 * Win32_SerialPort entries and takes their friendly names as titles. It then adds any port names
 * from SerialPort.GetPortNames that WMI missed. If WMI cannot be queried at all, it falls back to
 * plain port names. Channels compare by Id, which is the port's device id or name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using Configurer.CommonObjects.CommunicationClasses;
using Jalmenex.Common.Tools.Logging;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public class SerialPortChannel : CommunicationChannel
    {
        /// <summary>
        /// The constructor is private, so channels are only created by GetSerialPortChannels. The
        /// port id becomes the base Id.
        /// </summary>
        private SerialPortChannel(string title, string portName, string portId, byte priority = 255)
            : base(title, portId, priority)
        {
            PortName = portName;
        }

        public string PortName { get; private set; }

        public static IReadOnlyList<SerialPortChannel> GetSerialPortChannels(byte priority = 255)
        {
            List<SerialPortChannel> channels = new List<SerialPortChannel>();
            // These system port names are taken before the WMI query and used later to fill in
            // ports that WMI did not report.
            string[] systemPorts = System.IO.Ports.SerialPort.GetPortNames();
            try
            {
                using (ManagementObjectSearcher ports = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort"))
                {
                    // A 200 ms timeout keeps a slow WMI provider from stalling the port listing.
                    ports.Options.Timeout = TimeSpan.FromMilliseconds(200);
                    using (var results = ports.Get())
                    {
                        try
                        {
                            foreach (var device in results)
                            {
                                try
                                {
                                    // The WMI friendly name becomes the title, and DeviceId serves
                                    // as both PortName and Id.
                                    channels.Add(new SerialPortChannel(device["Name"].ToString(), device["DeviceId"].ToString(), device["DeviceId"].ToString(), priority));
                                }
                                finally
                                {
                                    device.Dispose();
                                }
                            }

                        }
                        catch (ManagementException e)
                        {
                            // An error partway through enumeration is logged, and the channels
                            // collected so far are kept.
                            JalmenexLogging.LogInfoException(typeof(SerialPortChannel), nameof(GetSerialPortChannels), string.Empty, e);
                        }

                        // Missing ports are detected by count only. For example, system names COM1
                        // and COM3 with a WMI result of just COM1 add a COM3 channel, whose
                        // priority is always 255 whatever priority was requested.
                        if (channels.Count < systemPorts.Length)
                        {
                            channels.AddRange(systemPorts.Except(channels.Select(serial => serial.PortName)).Select(name => new SerialPortChannel(name, name, name, 255)));
                        }

                    }
                }
            }
            catch (ManagementException)
            {
                // If the searcher or query fails, every port name becomes a channel whose name is
                // used as title, PortName and Id.
                return System.IO.Ports.SerialPort.GetPortNames().Select(port => new SerialPortChannel(port, port, port, priority)).ToList();
            }
            catch (COMException)
            {
                return System.IO.Ports.SerialPort.GetPortNames().Select(port => new SerialPortChannel(port, port, port, priority)).ToList();
            }

            return channels;
        }

        /// <summary>
        /// Unlike the base class, equality here is by Id, so two ports with the same friendly title
        /// stay distinct.
        /// </summary>
        public override bool Equals(object obj)
        {
            var c = obj as SerialPortChannel;
            return c != null && Id.Equals(c.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
