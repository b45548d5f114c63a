/*
 * Checks helpers from the Jalmenex.Configuration namespace and its extensions: retrying with a
 * delay, turning version text into a Version, recognising TRM device names, naming a property or
 * the calling method, and reading a registry value. Each fact drives a helper directly with small
 * inputs and checks the value or exception it gives.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.Configuration;
using Microsoft.Win32;
using Xunit;

namespace Jalmenex.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public async Task RetryRepeatsUntilSuccessThenGivesUpWithEveryFailure()
        {
            var calls = 0;
            // The counter rises before the comparison, so calls 1 and 2 throw and call 3 returns
            // 3.
            var result = await Retry.Do(() => ++calls < 3 ? throw new TimeoutException() : Task.FromResult(calls), TimeSpan.FromMilliseconds(1));
            Assert.Equal(3, result);

            calls = 0;
            // With the third argument 2, both tries throw, and the AggregateException carries both
            // failures.
            var error = await Assert.ThrowsAsync<AggregateException>(() => Retry.Do(() => { calls++; throw new TimeoutException(); }, TimeSpan.FromMilliseconds(1), 2));
            Assert.Equal(2, calls);
            Assert.Equal(2, error.InnerExceptions.Count);
        }

        [Fact]
        public void NormalizesFirmwareVersionsAndRefusesOthers()
        {
            // Leading and trailing text around the number is dropped; a single number gets minor
            // 0.
            Assert.Equal(new Version(2, 15), "v2.15 beta".NormalizeFirmwareVersion());
            Assert.Equal(new Version(5, 0), "5".NormalizeFirmwareVersion());
            Assert.Throws<ArgumentException>(() => "no version".NormalizeFirmwareVersion());
        }

        [Fact]
        public void RecognisesTrmNamesInBothScripts()
        {
            // Names are accepted in Cyrillic or Latin letters, in either case and with a hyphen;
            // other device names are refused.
            Assert.True("ТРМ210".IsTrmDeviceName());
            Assert.True("tРm-138".IsTrmDeviceName());
            Assert.False("MV110".IsTrmDeviceName());
        }

        /// <summary>
        /// Exists only so the expression below has a property to name.
        /// </summary>
        public int Speed { get; set; }

        [Fact]
        public void NamesPropertyAndCurrentMethod()
        {
            Assert.Equal(nameof(Speed), this.GetPropertyName(() => Speed));
            Assert.Equal(nameof(NamesPropertyAndCurrentMethod), ExtensionsClass.GetCurrentMethodName());
        }

        [Fact]
        public void ReadsRegistryValueBack()
        {
            // A fresh key name per run keeps runs from seeing each other's values.
            var path = @"Software\JalmenexTests" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(path))
                key.SetValue("InstallPath", "/opt/configurer");
            try
            {
                Assert.Equal("/opt/configurer", RegistryExtensions.GetRegValue(path, "InstallPath", RegistryHive.CurrentUser));
                // A value name that is not under the key comes back as null.
                Assert.Null(RegistryExtensions.GetRegValue(path, "Missing", RegistryHive.CurrentUser));
            }
            finally
            {
                // In finally, so the key is removed even when an assertion fails.
                Registry.CurrentUser.DeleteSubKeyTree(path);
            }
        }
    }
}
