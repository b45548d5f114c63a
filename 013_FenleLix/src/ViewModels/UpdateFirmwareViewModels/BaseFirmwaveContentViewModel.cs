using System;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// Base for pages of the update flow that report when their action has finished.
    /// </summary>
    public class BaseFirmwaveContentViewModel {
        /// <summary>
        /// Событие, оповещающее о завершении действия с Vm
        /// </summary>
        public event EventHandler OperationCompleted;
        protected virtual void OnOperationCompleted()
        {
            // Null-conditional call, so raising the event with no subscribers does nothing.
            OperationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }

}
