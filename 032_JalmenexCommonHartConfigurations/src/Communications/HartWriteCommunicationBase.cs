/*
 * Base for HART write commands, sharing the send-and-wait sequence of the read base but sending a
 * payload. After the exchange, ParseResponse turns a missing CommandResult into TimeoutException
 * and a rejected response code into ArgumentException.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Interfaces;
using Jalmenex.CommonConfiguration.Communications;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public abstract class HartWriteCommunicationBase : HartCommunicationBase, IHartWriteCommunication
    {
        public abstract Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data);

        /// <summary>
        /// Runs in the same order as a read: set up the timer and master, send the data, start the
        /// timer, then wait on Signal before releasing the master.
        /// </summary>
        protected async Task WriteHartData(HartCommunicationLite master, LongAddress longAddress, byte command, byte[] data)
        {
            SetTimeoutTimer();
            SetupMaster(master);
            master.SendAsync(longAddress, command, data);
            TimeoutTimer.Start();
            await Signal.WaitAsync();
            ReleaseMaster(master);
        }

        protected void ParseResponse(HartParameter? writeParameter, ISharedBuffer sharedBuffer)
        {
            if (CommandResult == null)
            {
                throw new TimeoutException();
            }
            if (!ParseCommandResult(CommandResult, sharedBuffer))
            {
                throw new ArgumentException("Command result parsing error");
            }
        }

        protected bool ParseCommandResult(CommandResult response, ISharedBuffer sharedReadBuffer)
        {
            try
            {
                // Accepts only when each response code byte is 0 or 0x40. For example, 0x40 with
                // 0x00 passes, while a first byte of 0x05 fails. An exception while reading the
                // codes also counts as failure.
                return (response.ResponseCode.FirstByte == 0 || response.ResponseCode.FirstByte == 0x40) &&
                       (response.ResponseCode.SecondByte == 0 || response.ResponseCode.SecondByte == 0x40);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
