/*
 * Checks every string in two resource classes: it must read through its generated static property,
 * and it must format with the number of arguments listed for its key in the table below. The test
 * loads the invariant-culture resource set through the class's ResourceManager. For each key it
 * then reads the matching property by reflection, formats the text with numbered placeholder
 * arguments and asserts that each placeholder appears in the result. Keys missing from the table
 * are formatted with no arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tools.Tests
{
    public class LocalizationResourcesTests
    {
        // Argument counts that the string.Format callers in the tree pass; other keys get none.
        private static readonly Dictionary<string, int> FormatArguments = new Dictionary<string, int>
        {
            ["CommonSettingsProtocolReadWriteTimeoutTip"] = 2,
            ["CommonSettingsWatchDelayTip"] = 2,
            ["ConfigurationProtocol_CalibrationTreeCountsError"] = 3,
            ["ConfigurationProtocol_CalibrationTreeLimitsError"] = 1,
            ["ConfigureArchive_ErrorValidation"] = 2,
            ["ConfigureArchive_OverwritingPeriodValue"] = 3,
            ["DHCPServerConflictTxt"] = 2,
            ["DhcpCantFindDevice"] = 1,
            ["DhcpDeclineError"] = 1,
            ["DhcpSettingsChangeWarningTxt"] = 1,
            ["DhcpTimeoutError"] = 1,
            ["FirmwareAutoUpdate_PingingErrorHelp"] = 2,
            ["FirmwareAutoUpdate_RebootingErrorHelp"] = 1,
            ["HelpCantShowTxt"] = 1,
            ["MissingChannelError"] = 1,
            ["MissingChannelErrorTitle"] = 1,
            ["NotificationConflictMessageExt"] = 1,
            ["NotificationDeviceExceptionMessage"] = 2,
            ["NotificationDevicesExceptionMessage"] = 4,
            ["NotificationFileSaveError"] = 1,
            ["NotificationMismatchMessage"] = 1,
            ["OpenFileWrongExtensionTxt"] = 1,
            ["ParamValueMaxRangeError"] = 1,
            ["ParamValueMinRangeError"] = 1,
            ["ReadWriteAttributeError"] = 2,
            ["ReadWriteAttributesError"] = 1,
            ["ReadWriteOfflineDeviceError"] = 1,
            ["Reboot_DeviceInfo"] = 2,
            ["Reboot_ErrorMessage"] = 1,
            ["Reboot_SuccessMessage"] = 1,
            ["ScanReloadDeviceWithPasswordErrorTxt"] = 1,
            ["SettingsNotApplayNotification"] = 1,
            ["TimeNotificationFailRead"] = 1,
            ["UniversalGateway_ErrorOnApplyingSettings"] = 1,
            ["UniversalGateway_NetSettingsTxt"] = 1,
            ["UniversalGateway_SuccessOnApplyingSettings"] = 1,
            ["UpdateFirmwareErrorCommon"] = 2,
            ["UploadFirmwareDeviceTitle"] = 2,
            ["UploadFirmwareError"] = 1,
            ["WrongAddress"] = 2,
            ["ZeroAdjustment_ErrorMessage"] = 1,
            ["ZeroAdjustment_SuccessMessage"] = 1,
            ["TechSupportAddress"] = 2,
            ["DevelopersTeamAddress"] = 1
        };

        [Theory]
        [InlineData(typeof(FenleLix.Localization.Properties.Resources))]
        [InlineData(typeof(FenleLix.Brand.Properties.Resources))]
        public void EveryKeyReadsThroughTheDesignerAndFormatsWithItsCallersArguments(Type resources)
        {
            var manager = (System.Resources.ResourceManager)resources.GetProperty("ResourceManager").GetValue(null);
            // createIfNotExists is true and tryParents is false, so only the neutral resources are
            // listed, with no fallback to a parent culture.
            var entries = manager.GetResourceSet(CultureInfo.InvariantCulture, true, false)
                .Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => (string)e.Value);
            // Fails when the resource set shares no key at all with the table.
            Assert.Contains(entries.Keys, FormatArguments.ContainsKey);

            foreach (var key in entries.Keys)
            {
                // If a key has no static property of that name, GetProperty returns null and the
                // call throws, failing the test for that class.
                var text = (string)resources.GetProperty(key).GetValue(null);
                Assert.False(string.IsNullOrEmpty(text), key);
                // For a key absent from the table, count stays 0 and args is empty. A text that
                // still contains {0} then makes string.Format throw a FormatException.
                FormatArguments.TryGetValue(key, out var count);
                // With a count of 2 the arguments are "<arg0>" and "<arg1>".
                var args = Enumerable.Range(0, count).Select(i => (object)("<arg" + i + ">")).ToArray();
                var formatted = string.Format(text, args);
                // A text listed with 2 that lacks {1} fails here. One that uses {2} has already
                // thrown at the Format call.
                Assert.All(args, arg => Assert.Contains((string)arg, formatted));
            }
        }
    }
}
