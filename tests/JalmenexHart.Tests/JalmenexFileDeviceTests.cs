using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Xunit;

namespace JalmenexHart.Tests
{
    public class JalmenexFileDeviceTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public JalmenexFileDeviceTests(Lines lines)
        {
            _lines = lines;
        }

        private static Parameter Named(Configurer.CommonObjects.ProjectClasses.Device device, string name) =>
            device.RootParameterCatalogue.Parameters.Single(p => p.Name == name);

        // J011-1: the device reads its parameters and writes a changed one; a parameter the device
        // does not know comes back failed.
        [Fact]
        public async Task ReadsAndWritesJalmenexParameters()
        {
            var device = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            var result = await device.ReadParameters();

            Assert.Equal(ReadWriteStatus.PartialSuccess, result.Status);
            Assert.Equal(new[] {"x.un"}, result.FailedParameters.Select(p => p.Name));
            Assert.Equal("MK110-22", Named(device, "dev").Value);
            Assert.Equal(100f, Named(device, "t.in").Value);
            Assert.Equal(500L, Named(device, "a.in").Value);
            Assert.Equal("off", ((EnumValue) Named(device, "r.oe").Value).SelectedValue.Title);
            Assert.Equal(new DateTime(2020, 6, 26, 10, 30, 0), Named(device, "clk").Value);

            Named(device, "t.in").Value = 25.5f;
            Named(device, "a.in").Value = -3L;
            var written = await device.WriteParameters(new[] {Named(device, "t.in"), Named(device, "a.in")});
            Assert.Equal(ReadWriteStatus.Success, written.Status);
            Assert.Equal(new byte[] {0x41, 0xCC, 0, 0}, _lines.Jalmenex.Value("t.in"));
            Assert.Equal(new byte[] {0xFF, 0xFD}, _lines.Jalmenex.Value("a.in", 2));
        }
    }
}
