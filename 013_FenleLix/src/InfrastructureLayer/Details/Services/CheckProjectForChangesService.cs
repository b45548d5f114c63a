/*
 * Decides whether a caller may go on past unsaved project changes, returning true to proceed and
 * false to stop. Nothing is asked when the view model reports no changes. Otherwise a
 * Yes/No/Cancel box chooses between saving through the injected save service, discarding the
 * changes, or stopping. Start, finish and elapsed time are logged around the whole check.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.ViewModels;
using Jalmenex.Common.CommonResources.Extensions;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;

namespace FenleLix.InfrastructureLayer.Details.Services
{
    public class CheckProjectForChangesService:ICheckProjectForChangesService
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly ISaveProjectService _saveProjectService;

        public CheckProjectForChangesService(MainWindowViewModel mainWindowViewModel, ISaveProjectService saveProjectService)
        {
            _mainWindowViewModel = mainWindowViewModel ?? throw new ArgumentNullException(nameof(mainWindowViewModel));
            _saveProjectService = saveProjectService ?? throw new ArgumentNullException(nameof(saveProjectService));
        }

        public async Task<bool> CheckProjectForChangesAsync()
        {
            var method = ExtensionsClass.GetCurrentMethodName();
            var type = GetType();
            var sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, method, string.Empty);
            try
            {
                // An unchanged project returns here, before the null check, so it never shows a
                // dialog or throws.
                if (!_mainWindowViewModel.IsChanged)
                    return true;

                if (_mainWindowViewModel.Model.Project == null)
                {
                    throw new NullReferenceException("Project == null");
                }

                // MessageResult.Cancel is handed in as the default result of the box.
                var result = _mainWindowViewModel.MessageBoxExService.Show(
                    Resources.SaveProjectDescriptionChanged,
                    Resources.SaveProject, 
                    MessageButton.YesNoCancel, 
                    MessageIcon.Question, 
                    MessageResult.Cancel,
                    UIThemes.Icons32Pixel.Help.ToImageSource());

                switch (result)
                {
                    case MessageResult.Yes:
                        // True comes back only after the awaited save finishes without throwing. A
                        // throw from the save leaves through the finally block instead.
                        await _saveProjectService.SaveProjectAsync();
                        return true;
                    case MessageResult.No:
                        return true;
                    case MessageResult.Cancel:
                        return false;
                    // Any MessageResult other than Yes and No is treated like Cancel.
                    default:
                        return false;
                }
            }
            finally
            {
                // This runs on the early return, on every answer and on exceptions, so the
                // finishing log and the elapsed time are always written.
                JalmenexLogging.LogMethodStartingFinished(type, method, string.Empty, false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, method, sw.Elapsed);
            }
        }
    }
}
