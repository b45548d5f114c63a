/*
 * Reads a device's identification over the Jalmenex protocol and returns it as a Task, driving the
 * reads with a Wintellect AsyncEnumerator iterator. The iterator first reads the byte parameter
 * "d.sel" and writes it back to 0 if it is not already 0. It then reads the string parameters
 * "dev" and "ver" in that order and combines their values into the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TransportLevel;
using ReplicationUtilite.DomainLayer;
using TransportLevel.Converters;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer
{
    public sealed class ReadJalmenexDeviceIdentificationService : IReadJalmenexDeviceIdentificationService
    {
        public Task<DeviceIdentification> Read(JalmenexProtocol jalmenexProtocol, ITransmitter transmitter, IJalmenexParametersController parametersController, CancellationToken token)
        {
            var dev = new JalmenexParameter(jalmenexProtocol.GetHash("dev"), StringValueConverter.Instance, false);
            var ver = new JalmenexParameter(jalmenexProtocol.GetHash("ver"), StringValueConverter.Instance, false);
            var ae = new AsyncEnumerator<DeviceIdentification>();
            // FromAsync starts the iterator through BeginExecute, and the Task completes with
            // ae.Result once the iterator finishes or faults.
            return Task<DeviceIdentification>.Factory.FromAsync(ae.BeginExecute, ae.EndExecute, ReadIdenticationData(ae, dev, ver, jalmenexProtocol, transmitter, parametersController, token), null);
        }

        private static IEnumerator<int> ReadIdenticationData(AsyncEnumerator<DeviceIdentification> ae, JalmenexParameter dev,
            JalmenexParameter ver, JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
            IJalmenexParametersController parametersController, CancellationToken token)
        {
            var selParameter = new JalmenexParameter(jalmenexProtocol.GetHash("d.sel"), ByteValueConverter.Instance, false);
            // Each yield suspends the iterator until the wrapped task completes, and the following
            // GetTaskResult call raises that task's outcome.
            yield return ExtensionMethods.WithAwaiter(parametersController.ReadParameter(selParameter, transmitter, token), ae);
            try
            {
                ExtensionMethods.GetTaskResult(ae);
            }
            catch (ErrorParameterException e)
            {
                // Error code 0x28 on this read is tolerated and the sequence carries on; any other
                // parameter error ends the read.
                if (e.CodeError != 0x28)
                {
                    throw;
                }
            }
            if (Convert.ToByte(selParameter.Value) != 0)
            {
                // The unsigned literal is stored as the value that the byte converter writes.
                selParameter.Value = 0u;
                yield return ExtensionMethods.WithAwaiter(parametersController.WriteParameter(selParameter, transmitter, token), ae);
                ExtensionMethods.GetTaskResult(ae);
            }
            yield return ExtensionMethods.WithAwaiter(parametersController.ReadParameter(dev, transmitter, token), ae);
            ExtensionMethods.GetTaskResult(ae);
            yield return ExtensionMethods.WithAwaiter(parametersController.ReadParameter(ver, transmitter, token), ae);
            ExtensionMethods.GetTaskResult(ae);
            // Values come from the parameter objects themselves, which the controller filled in
            // during the two reads.
            ae.Result = new DeviceIdentification(dev.Value, ver.Value);
        }
    }
}
