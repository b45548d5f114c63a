/*
 * Reports that the device loader refused a frame, carrying the device and loader versions read
 * from its answer through binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TransportLevel
{
    /// <summary>
    /// Загрузчик прибора отказал в приёме кадра; версии загрузчика из его ответа.
    /// </summary>
    [Serializable]
    public class LoaderProtocolException : Exception
    {
        /// <summary>
        /// LoaderProtocol.Decode passes 0 for both versions when the answer was damaged or not five
        /// bytes long, so zero versions mean that none were read.
        /// </summary>
        public LoaderProtocolException(ushort loaderDeviceVersion, ushort loaderVersion)
            : base("The device loader refused the frame.")
        {
            LoaderDeviceVersion = loaderDeviceVersion;
            LoaderVersion = loaderVersion;
        }

        protected LoaderProtocolException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // GetObjectData stores the versions as ushort under these names, and GetValue with
            // typeof(ushort) reads them back the same way.
            LoaderDeviceVersion = (ushort) info.GetValue(nameof(LoaderDeviceVersion), typeof(ushort));
            LoaderVersion = (ushort) info.GetValue(nameof(LoaderVersion), typeof(ushort));
        }

        public ushort LoaderDeviceVersion { get; }

        public ushort LoaderVersion { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(LoaderDeviceVersion), LoaderDeviceVersion);
            info.AddValue(nameof(LoaderVersion), LoaderVersion);
        }
    }
}
