using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Firmware.Tests
{
    public class CheckTests
    {
        /// <summary>
        /// At start: with "project devices only" off, the main view model's checker waits for the
        /// model, asks the feed for the newest packages of each protocol and compares them with the
        /// configurations the plug-ins list: the newer MX-210 is notified, the current MV-110 not.
        /// </summary>
        [Fact]
        public async Task NewFirmwareOnTheFeedIsNotifiedAtStartAndACurrentOneIsNot()
        {
            var newer = Guid.NewGuid();
            var current = Guid.NewGuid();
            Feed.Installed("ModulesAI", "MX-210", newer, "1.4", "MX-210 v1.4");
            Feed.Installed("ModulesAI", "MV-110", current, "2.0", "MV-110 v2.0");
            var feed = Feed.New();
            Feed.Add(feed, "AutoDetection", "ModulesAI", newer, "1.5.0", "MX-210 v1.5");
            Feed.Add(feed, "AutoDetection", "ModulesAI", current, "2.0.0", "MV-110 v2.0");
            Configurer.Setting("IsNeedToShowProjectDevicesOnly", false);

            var configurer = new Configurer();
            await Configurer.Until(() => configurer.Ui.Notifications.Any());

            var notification = Assert.Single(configurer.Ui.Notifications);
            Assert.Contains("- " + newer, notification.Message);
            Assert.DoesNotContain(current.ToString(), notification.Message);
            Assert.Equal(new[] {newer.ToString()}, configurer.Main.FirmwareDownloader.NewPackagesToInstall.Select(package => package.Id));
        }
    }
}
