/*
 * Base for HART read commands, whose subclasses send a request and turn the reply into bytes for a
 * converter. ReadHartData and Connect use the same send-and-wait sequence with the master.
 * ParseResponse checks CommandResult, fills the shared buffer through a parser chosen for this
 * command and pulls out the requested parameter. Values leave through FormatValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Extensions;
using Jalmenex.Common.HartConfigurations.Interfaces;
using Jalmenex.CommonConfiguration.Communications;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public abstract class HartReadCommunicationBase : HartCommunicationBase, IHartReadCommunication
    {
        public abstract Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress, HartParameter readParameter, ISharedBuffer sharedBuffer);

        /// <summary>
        /// The timer and master are set up before the send, and the timer is started after it. The
        /// method returns only once Signal is released, and then it hands the master back.
        /// </summary>
        protected async Task ReadHartData(HartCommunicationLite master, LongAddress longAddress, byte command)
        {
            SetTimeoutTimer();
            SetupMaster(master);
            master.SendAsync(longAddress, command, new List<byte>().ToArray());
            TimeoutTimer.Start();
            await Signal.WaitAsync();
            ReleaseMaster(master);
        }

        protected async Task Connect(HartCommunicationLite master, ShortAddress shortAddress)
        {
            SetTimeoutTimer();
            SetupMaster(master);
            // Only the low six bits of the first short-address byte are sent, e.g. 0x45 becomes
            // 0x05.
            master.SendZeroCommandAsync((byte)(shortAddress[0] & 0x3F));
            TimeoutTimer.Start();
            await Signal.WaitAsync();
            ReleaseMaster(master);
        }

        /// <summary>
        /// A null CommandResult counts as no reply and raises TimeoutException. A parser returning
        /// false raises ArgumentException, and the buffer is read only after a successful parse.
        /// </summary>
        protected byte[] ParseResponse(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            if (CommandResult == null)
            {
                throw new TimeoutException();
            }
            if (!Factories.ResponseParserFactory.GetInstance(this).ParseResponse(CommandResult, sharedBuffer))
            {
                throw new ArgumentException("Command result parsing error");
            }
            var rawResult = Factories.HartReadCommandValuesGetterFactory.GetInstance(this).GetValue(readParameter, sharedBuffer);

            return FormatValue(rawResult);
        }

        /// <summary>
        /// Reads the parameter from what an earlier parse left in the shared buffer, without
        /// talking to the device.
        /// </summary>
        protected byte[] GetValueFromSharedBuffer(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            return FormatValue(Factories.HartReadCommandValuesGetterFactory.GetInstance(this).GetValue(readParameter, sharedBuffer));
        }

        protected static byte[] FormatValue(object readValue)
        {
            // Обратный порядок байтов
            var dataArray = readValue as byte[];

            // A non-array value must be a boxed byte, because unboxing needs that exact type. It
            // comes back as a one-byte array.
            return dataArray != null ? dataArray.Reverse() : new[] { (byte)readValue };
        }
    }
}
