namespace Expressions.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using TransportLevel;
    using Properties;

    /// <summary>
    /// Класс представляющий команду чтения и проверки параметра в приборе
    /// </summary>
    [Serializable]
    public sealed class ReadAndCheckParameterCommand : BaseAsyncCommunicationCommand
    {
        #region Поля

        /// <summary>
        /// Читаемый параметр
        /// </summary>
        private readonly JalmenexParameter _parameter;

        /// <summary>
        /// Списко возможных значений параметра
        /// </summary>
        private readonly List<string> _values;

        /// <summary>
        /// Сообщение ошибки
        /// </summary>
        private readonly string _errorMessage;
        #endregion
        /// <summary>
        /// Инициализировать экземпляр класса ReadAndCheckParameterCommand
        /// </summary>
        /// <param name="parameter">Параметр</param>
        /// <param name="values">Список возможных значений параметра</param>
        /// <param name="errorMessage">Текст сообщения об ошибке</param>
        /// <exception cref="System.ArgumentNullException"/>
        public ReadAndCheckParameterCommand(JalmenexParameter parameter, IEnumerable<string> values, string errorMessage)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            _parameter = parameter;
            // The values are copied, so later changes to the caller's sequence do not affect the
            // check. A null sequence makes ToList throw ArgumentNullException.
            this._values = values.ToList();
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
            var hashParameter = _parameter.Hash;
            var hasIndex = _parameter.HasIndex;
            var converter = _parameter.ValueConverter;
            // The current Value is passed to the encoder even in read mode.
            return TryTransmiteAsync(communication, protocol.CodeInData(hashParameter, _parameter.Value, hasIndex, _parameter.Index, addressDevice, converter,  TransportLevel.ReadWriteMode.Read),
                13)
                .ContinueWith(done =>
                {
                    // Transport faults come out of Result as an AggregateException and are not
                    // wrapped with the error message.
                    var data = done.Result;
                    if (data.Count == 0)
                    {
                        // A failed read uses the shared resource text, not the caller's error
                        // message.
                        throw new InvalidOperationException(Resources.String1);
                    }
                    // The read value is stored before the check, so a rejected value still stays
                    // in the parameter.
                    _parameter.Value = converter.ConvertTo(protocol.DecodeOutData(data, hashParameter, hasIndex)).ToString();
                    var value = _parameter.Value.ToString();
                    // Comparison is ordinal and ignores case. If the list of values is empty,
                    // every read fails.
                    if (_values.All(item => !string.Equals(value, item, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new InvalidOperationException(_errorMessage);
                    }
                },
                        TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
