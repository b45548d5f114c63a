// Stand-in for a HART device, as a program:
//   mono HartDevice.exe <value file> --serial <tty> [--baud <n>]
// It answers until Enter is pressed or it is stopped.
using System;
using System.Threading;

namespace HartDevice
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var serial = Array.IndexOf(args, "--serial");
            var baud = Array.IndexOf(args, "--baud");
            if (args.Length == 0 || serial < 0 || serial + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: HartDevice <value file> --serial <tty> [--baud <n>]");
                return 2;
            }

            using (var device = new HartDeviceStandIn(args[0]))
            {
                device.StartSerial(args[serial + 1], baud >= 0 ? int.Parse(args[baud + 1]) : 1200);
                Console.WriteLine($"HART device on {args[serial + 1]}");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
