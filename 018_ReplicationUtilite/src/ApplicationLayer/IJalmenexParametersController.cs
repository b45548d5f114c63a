using System.Threading;
using System.Threading.Tasks;
using TransportLevel;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface IJalmenexParametersController
    {
        Task ReadParameter(JalmenexParameter parameter, ITransmitter transmitter, CancellationToken token);

        Task WriteParameter(JalmenexParameter parameter, ITransmitter transmitter, CancellationToken token);
    }
}
