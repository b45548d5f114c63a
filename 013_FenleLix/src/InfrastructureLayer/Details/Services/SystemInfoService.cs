/*
 * Static helpers that report the OS version string, the first processor's name from WMI, the core
 * library's file version and the pixel size of every screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace FenleLix.InfrastructureLayer.Details.Services
{
    public class SystemInfoService
    {
        public static string GetOsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string GetCpuName()
        {
            using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
            {
                // Only the first Win32_Processor row is used; when the query returns no rows the
                // method returns null.
                return searcher.Get().OfType<ManagementObject>().FirstOrDefault()?["Name"].ToString();
            }
        }

        public static string GetFrameworkVersion()
        {
            // Reads the file version attribute of the assembly that defines object. It falls back
            // to Environment.Version when that attribute is absent.
            return typeof(object).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false)
                .OfType<System.Reflection.AssemblyFileVersionAttribute>()
                .FirstOrDefault()?.Version ?? Environment.Version.ToString();
        }

        public static List<(int width, int height)> GetScreensResolution()
        {
            return Screen.AllScreens.Select(screen => (screen.Bounds.Width, screen.Bounds.Height)).ToList();
        }
    }
}
