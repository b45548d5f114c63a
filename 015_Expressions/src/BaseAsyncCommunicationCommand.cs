namespace Expressions
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using TransportLevel;

    /// <summary>
    /// Base for commands that run their exchange as a task. Callers must treat an empty reply as a
    /// failed exchange.
    /// </summary>
    [System.Serializable]
    public abstract class BaseAsyncCommunicationCommand : BaseCommunicationCommand
    {
        /// <summary>
        /// Выполнить команду
        /// </summary>
        /// <param name="communication">Средство передачи данных</param>
        /// <param name="protocol">Протокол передачи данных</param>
        /// <param name="addressDevice">Адрес прибора</param>
        public abstract Task ExecuteAsync(ITransmitter communication, JalmenexProtocol protocol, int addressDevice);

        /// <summary>
        /// Попытаться выполнить транзакцию между ПК и прибором
        /// </summary>
        /// <param name="communication">Средство передачи данных</param>
        /// <param name="dataSend">Данные для передачи на прибор</param>
        /// <param name="endByte">Байт, указывающий на окончание фрейма</param>
        /// <returns></returns>
        protected Task<IList<byte>> TryTransmiteAsync(ITransmitter communication, IEnumerable<byte> dataSend, byte endByte)
        {
            // An exchange that is still empty after the retries gives an empty array, not a
            // faulted task. Exceptions from the transmitter do fault the task.
            return
                Task.Factory.StartNew(() =>
                {
                    IList<byte> dataReceive;
                    return (TryTransmite(communication, dataSend, out dataReceive, endByte)) ?
                        dataReceive :
                        new byte[0];
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
        }
    }
}
