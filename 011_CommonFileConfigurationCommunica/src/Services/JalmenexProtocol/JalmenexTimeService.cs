/*
 * Reads and writes a Jalmenex device's clock through one parameter fixed at construction: a hash,
 * a channel index, an optional parameter index and a ClkFrmConverter. GetTimeInfo reads the raw
 * value through the loader and converts it back to a DateTime. SetTime converts the given DateTime
 * and writes it to the same parameter. The device time is always paired with the local machine's
 * time zone.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;

namespace CommonFileConfigurationCommunication.Services.JalmenexProtocol
{
    [DataContract(IsReference = true)]
    public class JalmenexTimeService : ITimeService, IDeviceService, ICommunicationRequiredService
    {
        [DataMember]
        private readonly JalmenexMasterLoader _loader;

        [DataMember]
        private readonly string _parameterHash;

        [DataMember]
        private readonly int _channelIndex;

        [DataMember]
        private readonly ushort? _parameterIndex;

        [DataMember]
        private readonly IJalmenexValueConverter _parameterConverter;
        public ILoader Loader => _loader;

        public JalmenexTimeService(JalmenexMasterLoader loader, string parameterHash, int channelIndex, ushort? parameterIndex,
            IJalmenexValueConverter parameterConverter)
        {
            _loader = loader;
            _parameterHash = parameterHash;
            _channelIndex = channelIndex;
            _parameterIndex = parameterIndex;

            // The converter type is checked only after the other fields are assigned; a wrong
            // converter throws ArgumentException, so no instance is produced.
            if (!(parameterConverter is ClkFrmConverter))
                throw new ArgumentException("The wrong converter was obtained to create a class JalmenexTimeService");
            _parameterConverter = parameterConverter;
        }

        public string Name => "JalmenexTimeService";

        public bool CanSyncTimeZone => false;

        public async Task<DeviceTimeInfo> GetTimeInfo()
        {
            var descriptionData = await _loader.ReadData(_parameterHash, _channelIndex, _parameterIndex);
            // No current value is passed to ConvertBack. The result is cast to DateTime, so a
            // result of any other type throws InvalidCastException.
            var dateTime = (DateTime)_parameterConverter.ConvertBack(descriptionData, null);
            return new DeviceTimeInfo(dateTime, TimeZoneInfo.Local);
        }

        public async Task SetTime(DeviceTimeInfo deviceTimeInfo)
        {
            // Only deviceTimeInfo.DateTime is converted and written.
            var dateTimeData = _parameterConverter.Convert(deviceTimeInfo.DateTime);
            await _loader.WriteData(dateTimeData, _parameterHash, _channelIndex, _parameterIndex);
        }
    }
}
