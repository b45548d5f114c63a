namespace ReplicationUtilite.ApplicationLayer
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using ReplicationUtilite.Properties;
    using TransportLevel;

    /// <summary>
    ///     Контроллер параметров устройств ОВЕН.
    /// </summary>
    internal class JalmenexParametersController : IJalmenexParametersController
    {
        /// <summary>
        ///     Устройство, с параметрами которого работает контроллер.
        /// </summary>
        private readonly Device _device;

        /// <summary>
        ///     Создает экземпляр класса <see cref="JalmenexParametersController" />.
        /// </summary>
        /// <param name="device">Устройство, с параметрами которого работает контроллер.</param>
        /// <exception cref="ArgumentNullException">
        ///     <see cref="device" /> является <see langword="null" />.
        /// </exception>
        public JalmenexParametersController(Device device)
        {
            // 1. Проверка параметров конструктора.
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            // 2. Инициализация экземпляра.
            this._device = device;
        }

        /// <summary>
        ///     Асинхронно считывает значение указанного параметра ОВЕН.
        /// </summary>
        /// <param name="parameter">Параметр ОВЕН, значение которого требуется считать.</param>
        /// <param name="transmitter">Объект для обмена данными с физическим устройством.</param>
        /// <param name="token">
        ///     Маркер отмены. Дает возможность определить, не был ли запрос на отмену задачи, и
        ///     отреагировать на такой запрос.
        /// </param>
        /// <returns>Задача, представляющая асинхронную операцию чтения параметра.</returns>
        /// <exception cref="ObjectDisposedException">
        ///     Один из объектов в составе <see cref="JalmenexParameter" /> или порт, ассоциированный с
        ///     <see cref="ITransmitter" />, был отпущен до исполнения задачи.
        /// </exception>
        /// <exception cref="InvalidOperationException">Возникла ошибка при обмене данными с устройством.</exception>
        public virtual Task ReadParameter(JalmenexParameter parameter, ITransmitter transmitter, CancellationToken token)
        {
            // Protocol and address are read on the calling thread, before the task starts, so the
            // request uses the device settings as they were when the read was requested.
            JalmenexProtocol protocol = this._device.Protocol;
            int deviceAddress = this._device.Address;
            return Task.Factory.StartNew(
                () =>
                    {
                        // The token passed to StartNew only stops a task that has not started yet;
                        // this check also stops a task that was queued and then cancelled before
                        // it began.
                        token.ThrowIfCancellationRequested();
                        // The index argument is -1 and no value is sent in read mode; 13 is passed
                        // to the transmitter together with the coded request.
                        IList<byte> answer = transmitter.Transmite(
                            protocol.CodeInData(
                                parameter.Hash,
                                null,
                                parameter.HasIndex,
                                -1,
                                deviceAddress,
                                parameter.ValueConverter,
                                ReadWriteMode.Read),
                                13);
                        // An empty reply is the only sign that the device is not connected, so it
                        // must be checked before decoding, which could not read a reply with no
                        // bytes.
                        if (answer.Count == 0)
                        {
                            throw new InvalidOperationException(Resources.DeviceNotConnected);
                        }

                        // The value is assigned from the worker thread, so anything bound to the
                        // parameter is updated off the UI thread.
                        parameter.Value =
                            parameter.ValueConverter.ConvertTo(
                                protocol.DecodeOutData(answer, parameter.Hash, parameter.HasIndex));
                    },
                token);
        }

        /// <summary>
        ///     Асинхронно записывает значение указанному параметру ОВЕН.
        /// </summary>
        /// <param name="parameter">Параметр ОВЕН, значение которого требуется записать.</param>
        /// <param name="transmitter">Объект для обмена данными с физическим устройством.</param>
        /// <param name="token">
        ///     Маркер отмены. Дает возможность определить, не был ли запрос на отмену задачи, и
        ///     отреагировать на такой запрос.
        /// </param>
        /// <returns>Задача, представляющая асинхронную операцию записывания параметра.</returns>
        /// <exception cref="ObjectDisposedException">
        ///     Один из объектов в составе <see cref="JalmenexParameter" /> или порт, ассоциированный с
        ///     <see cref="ITransmitter" />, был отпущен до исполнения задачи.
        /// </exception>
        /// <exception cref="InvalidOperationException">Возникла ошибка при обмене данными с устройством.</exception>
        public virtual Task WriteParameter(JalmenexParameter parameter, ITransmitter transmitter, CancellationToken token)
        {
            // As in the read, protocol and address are taken before the task is queued.
            JalmenexProtocol protocol = this._device.Protocol;
            int deviceAddress = this._device.Address;
            return Task.Factory.StartNew(
                () =>
                    {
                        token.ThrowIfCancellationRequested();
                        // The request codes the current parameter value, which is read inside the
                        // task, so a change made after the call but before the task runs is what
                        // gets written.
                        IList<byte> answer = transmitter.Transmite(
                            protocol.CodeInData(
                                parameter.Hash,
                                parameter.Value,
                                parameter.HasIndex,
                                -1,
                                deviceAddress,
                                parameter.ValueConverter,
                                ReadWriteMode.Write),
                            13);
                        // As in the read, an empty reply means the device did not answer, and the
                        // parameter keeps the value that was sent.
                        if (answer.Count == 0)
                        {
                            throw new InvalidOperationException(Resources.DeviceNotConnected);
                        }

                        // The parameter is overwritten with the value decoded from the device
                        // reply, so after the write it holds what the device returned, not what
                        // was sent.
                        parameter.Value =
                            parameter.ValueConverter.ConvertTo(
                                protocol.DecodeOutData(answer, parameter.Hash, parameter.HasIndex));
                    },
                token);
        }
    }
}
