/*
 * Writes one parameter to the device but accepts silence from it as success. ExecuteAsync encodes
 * the current value in write mode and sends it with up to three attempts through the inherited
 * helper, passing 13 as the end-of-frame byte. In the continuation, an empty reply ends the task
 * without error and leaves the parameter unchanged. A reply that does arrive is decoded into the
 * parameter. Only a fault of the transmit task itself is converted into an
 * InvalidOperationException with the configured message.
 */
namespace Expressions
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TransportLevel;

    /// <summary>
    /// Класс представляющий команду записи параметра в прибор
    /// </summary>
    [Serializable]
    public sealed class WriteParameterWithoutAnswerCommand : BaseAsyncCommunicationCommand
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
        /// Инициализировать экземпляр класса WriteParameterWithoutAnswerCommand
        /// </summary>
        /// <param name="parameter">Параметр</param>
        /// <param name="errorMessage">Текст сообщения об ошибке</param>
        /// <exception cref="System.ArgumentNullException"/>
        public WriteParameterWithoutAnswerCommand(JalmenexParameter parameter, string errorMessage)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            this._parameter = parameter;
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
            // Read once, so the same hash, index flag and converter are used for both encoding and
            // decoding.
            var hashParameter = _parameter.Hash;
            var hasIndex = _parameter.HasIndex;
            var converter = _parameter.ValueConverter;
            return TryTransmiteAsync(communication, protocol.CodeInData(hashParameter, _parameter.Value, hasIndex, _parameter.Index, addressDevice, converter, TransportLevel.ReadWriteMode.Write),
                13)
                .ContinueWith(done =>
                                  {
                                      IList<byte> data;
                                      try
                                      {
                                          // Rethrows any fault of the transmit task.
                                          data = done.Result;
                                          if (data.Count == 0)
                                          {
                                              // Empty means all three attempts got nothing back;
                                              // the task still completes successfully.
                                              return;
                                          }
                                      }
                                      catch (Exception ex)
                                      {
                                          // Only failures from reading the result reach here; the
                                          // empty-reply case has already returned.
                                          throw new InvalidOperationException(_errorMessage, ex);
                                      }

                                      // Being outside the try, errors from DecodeOutData or
                                      // ConvertTo become the task's fault as they are, without the
                                      // configured message.
                                      _parameter.Value = converter.ConvertTo(protocol.DecodeOutData(data, hashParameter, hasIndex));
                                  },
                TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
