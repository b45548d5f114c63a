/*
 * Progress page model that is indeterminate when no Progress<int> is given. Otherwise it copies
 * each reported value into Progress.
 */
using DevExpress.Mvvm.DataAnnotations;
using System;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// VM страницы прогресса обновления
    /// </summary>
    [POCOViewModel]
    public class FirmwareProgressViewModel: BaseFirmwaveContentViewModel 
    {
        public virtual  int Progress { get; set; }

        public IProgress<int> ProgressReporter { get; }

        public bool IsIndeterminate { get; }

        public FirmwareProgressViewModel(Progress<int> progress = null)
        {
            // Without a reporter, ProgressReporter stays null and no handler is attached.
            IsIndeterminate = progress == null;
            ProgressReporter = progress;
            if (IsIndeterminate)
            {
                return;
            }
            // Progress<int> raises ProgressChanged on the synchronization context it captured when
            // it was constructed.
            progress.ProgressChanged += (sender, i) => { Progress = i; };
        }
    }
}
