using System.Collections.Generic;

namespace TransportLevel
{
    /// <summary>
    /// Обмен кадрами с прибором: отправить кадр и принять ответ до байта окончания.
    /// </summary>
    public interface ITransmitter
    {
        void OpenPort();

        void ClosePort();

        /// <summary>Sends the data and returns the answer up to and including endByte; an empty list when nothing answered in time.</summary>
        IList<byte> Transmite(IEnumerable<byte> data, byte endByte);
    }
}
