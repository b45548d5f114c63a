namespace Expressions
{
    using System.Collections.Generic;
    using System.Linq;
    using TransportLevel;

    /// <summary>
    /// Класс представляющий команду по работе с
    /// двумя устройствами - ПК и прибором
    /// </summary>
    [System.Serializable]
    public abstract class BaseCommunicationCommand
    {
        /// <summary>
        /// Попытаться выполнить транзакцию между ПК и прибором
        /// </summary>
        /// <param name="communication">Средство передачи данных</param>
        /// <param name="dataSend">Данные для передачи на прибор</param>
        /// <param name="dataReceive">Данные, полученные от прибора</param>
        /// <param name="endByte">Байт, указывающий на окончание фрейма</param>
        /// <returns></returns>
        protected bool TryTransmite(ITransmitter communication, IEnumerable<byte> dataSend, out IList<byte> dataReceive, byte endByte)
        {
            // The sequence is copied once, so a lazy sequence is not enumerated again on every
            // attempt.
            var buffer = dataSend.ToArray();
            var counter = 1;
            // Only an empty reply counts as a failure. Exceptions from Transmite are not retried
            // and go to the caller.
            while ((dataReceive = communication.Transmite(buffer, endByte)).Count == 0)
            {
                // With counter starting at 1, the third empty reply returns false. That makes
                // three attempts at most.
                if (counter++ > 2)
                {
                    return false;
                }
            }

            return true;
        }
    } 
}
