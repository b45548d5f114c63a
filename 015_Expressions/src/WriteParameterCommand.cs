/*
 * Sends a write request for one parameter to the device and stores the device's reply back into
 * that parameter. ExecuteAsync encodes the current value in write mode and sends it through the
 * inherited retry helper. The continuation runs once a reply, or an empty list after the failed
 * attempts, is available. Any failure there surfaces as an InvalidOperationException carrying the
 * configured message.
 */
namespace Expressions
{
    using System;
    using System.Threading.Tasks;
    using TransportLevel;

    /// <summary>
    /// Класс представляющий команду записи параметра в прибор
    /// </summary>
    [Serializable]
    public sealed class WriteParameterCommand : BaseAsyncCommunicationCommand
    {
        #region Поля

        /// <summary>
        /// Записываемый параметр
        /// </summary>
        private readonly JalmenexParameter _parameter;

        /// <summary>
        /// Сообщение ошибки
        /// </summary>
        private readonly string _errorMessage;

        #endregion

        /// <summary>
        /// Инициализировать экземпляр класса WriteParameterCommand
        /// </summary>
        /// <param name="parameter">Параметр</param>
        /// <param name="errorMessage">Текст сообщения об ошибке</param>
        /// <exception cref="System.ArgumentNullException"/>
        public WriteParameterCommand(JalmenexParameter parameter, string errorMessage)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            _parameter = parameter;
            this._errorMessage = errorMessage;
        }

        /// <summary>
        /// Выполнить команду
        /// </summary>
        /// <param name="communication">Средство передачи данных</param>
        /// <param name="protocol">Протокол передачи данных</param>
        /// <param name="addressDevice">Адрес устройства</param>
        public override Task ExecuteAsync(ITransmitter communication, TransportLevel.JalmenexProtocol protocol, int addressDevice)
        {
            // Hash, index flag and converter are read once, so encoding and decoding use the same
            // values.
            var hashParameter = _parameter.Hash;
            var hasIndex = _parameter.HasIndex;
            var converter = _parameter.ValueConverter;
            // TryTransmite calls Transmite up to three times: an empty reply with counter 1 or 2
            // retries, and with counter 3 it gives up, so an empty list here means three empty
            // replies.
            return TryTransmiteAsync(communication, protocol.CodeInData(hashParameter, _parameter.Value, hasIndex, _parameter.Index, addressDevice, converter, TransportLevel.ReadWriteMode.Write), 13)
                .ContinueWith(done =>
                {
                    try
                    {
                        // Result rethrows a fault of the transmit task, for example one thrown by
                        // the transmitter.
                        var data = done.Result;
                        if (data.Count == 0)
                        {
                            // This exception is caught just below too, so it ends up as the inner
                            // exception of a second one with the same message.
                            throw new InvalidOperationException(_errorMessage);
                        }
                        // The decoded reply replaces the value that was sent.
                        _parameter.Value = converter.ConvertTo(protocol.DecodeOutData(data, hashParameter, hasIndex));
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException(_errorMessage, ex);
                    }
                },
                TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
