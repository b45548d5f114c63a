/*
 * Static read-only properties that give the program's version, its update locations and file
 * paths, and its formatted contact texts. Nothing is cached, so each property is computed again on
 * every call.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Jalmenex.Configuration;
using FenleLix.Brand.Properties;

namespace FenleLix
{
    public static class AppInformation
    {
        public static string AppVersionString
        {
            // The version is read from the file's version resource, which can differ from the
            // assembly version that AppVersion returns.
            get { return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion; }
        }

        public static System.Version AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static string AppUpdateInfoUrl
        {
            // For a base value B the result is
            // "B/UniversalConfigurer/Updates/FullUpdateHistory.html". A base that ends in "/"
            // would produce a double slash.
            get { return UpdateUrl + "/" + AppUpdatePath + "/FullUpdateHistory.html"; }
        }

        public static string AppUpdatePath
        {
            get { return "UniversalConfigurer/Updates"; }
        }

        public static string UpdateUrl
        {
            get { return Properties.Settings.Default.UpdateUrl; }
        }

        public static string TechSupportAddress
        {
            get
            {
                // The format string gets the short company name as argument {0} and the support
                // email as argument {1}.
                return string.Format(Resources.TechSupportAddress, Resources.CompanyShortName,
                    Resources.TechSupportEmailAddress);
            }
        }

        public static string DevelopersTeamAddress
        {
            get
            {
                return string.Format(Resources.DevelopersTeamAddress,
                    Resources.DevelopersTeamEmailAddress);
            }
        }

        public static string UpdaterToolName
        {
            get { return "Updater.exe"; }
        }

        public static string NewReleasePath
        {
            get { return "NewRelease"; }
        }

        /// <summary>
        /// Location of the file that controls the update check, under the shared program data
        /// folder.
        /// </summary>
        /// <summary>
        /// The update list of the installed release, beside the program.
        /// </summary>
        public static string LowLevelConfigFilePath
        {
            get { return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Jalmenex.Updater.Constants.ConfigFileName); }
        }

        public static string IsUpdateChackeEnabledFilePath
        {
            get
            {
                // Path.Combine discards the earlier parts if a later part is rooted. If
                // AppDataPath were absolute, it would replace ProgramDataPath.
                return Path.Combine(Default.ProgramDataPath, Default.AppDataPath, "UpdateInfo");
            }
        }

    }
}
