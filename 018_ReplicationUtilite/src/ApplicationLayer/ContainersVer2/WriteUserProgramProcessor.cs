/*
 * Writes the user program through the command's own master, reporting through the main presenter
 * passed at construction. It returns the write service's task directly and does not dispose the
 * master. The callers shown create the master and dispose it in a using block after the task
 * completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Wintellect.Threading.AsyncProgModel;

using ReplicationUtilite.ApplicationLayer.Temp;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    sealed class WriteUserProgramProcessor : IWriteProgramCommandProcessor
    {
        private readonly IWriteFileByModbusService _writeFileByModbusService;
        private readonly IMainPresenter _mainPresenter;

        public WriteUserProgramProcessor(IWriteFileByModbusService writeFileByModbusService, IMainPresenter mainPresenter)
        {
            if (writeFileByModbusService == null)
                throw new ArgumentNullException("writeFileByModbusService");

            if (mainPresenter == null)
                throw new ArgumentNullException("mainPresenter");

            _writeFileByModbusService = writeFileByModbusService;
            _mainPresenter = mainPresenter;
        }

        #region IWriteProgramCommandProcessor Members

        public Task Handle(WriteProgramCommand command, CancellationToken token)
        {
            // Thrown synchronously from Handle, before any task exists. The command's Master is
            // optional, and this step cannot create one itself.
            if (command.Master == null)
                throw new ArgumentNullException("command.Master");

            return _writeFileByModbusService.WriteUserProgram(command.Master, command.Connection, command.Password, _mainPresenter, token);
        }

        #endregion
    }
}
