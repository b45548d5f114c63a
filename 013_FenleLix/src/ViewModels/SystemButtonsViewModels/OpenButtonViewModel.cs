/*
 * Lets the user pick a project file from the Open menu button or Ctrl+O and passes its full path
 * to a callback given at creation. OpenProjectAsync records the click, asks the change-check
 * service whether to continue, configures and shows the parent's open-file dialog, and hands on
 * the chosen path. Loading itself happens in the callback, not in this class.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Adapters;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class OpenButtonViewModel : BaseSystemButtonViewModel
    {
        /// <summary>
        /// Receives the full path of the chosen file; the creator decides what is done with that
        /// path.
        /// </summary>
        private readonly Action<string> _openProjectByFileName;
        private readonly ICheckProjectForChangesService _checkProjectForChangesService;

        protected OpenButtonViewModel(MainWindowViewModel parentViewModel,
            ICheckProjectForChangesService checkProjectForChangesService, Action<string> openProjectByFileName)
        {
            _checkProjectForChangesService = checkProjectForChangesService ?? throw new ArgumentNullException(
                                                 nameof(checkProjectForChangesService));
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            _openProjectByFileName = openProjectByFileName;

            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(OpenProjectAsync),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.OpenTxt, "Ctrl+O", Resources.OpenProjectTooltip),
                Title = Resources.OpenTxt,
                SmallImageBitmap = Icons16Pixel.Open,
                LargeImageBitmap = Icons32Pixel.Open,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+O"
            });
        }

        public static OpenButtonViewModel Create(MainWindowViewModel parentViewModel,
            ICheckProjectForChangesService checkProjectForChangesService, Action<string> openProjectByFileName)
        {
           return ViewModelSource.Create(() => new OpenButtonViewModel(parentViewModel, checkProjectForChangesService, 
               openProjectByFileName));
        }

        private async Task OpenProjectAsync()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.OpenTxt);

            if (!await _checkProjectForChangesService.CheckProjectForChangesAsync())
            {
                return;
            }

            // The dialog service belongs to the parent window, so the project filter is set on
            // every call, just before showing, rather than once.
            ParentViewModel.OpenFileDialogService.Filter = Resources.ProjectFileExtensionFilter;
            // A false return, such as when the dialog is dismissed, ends the method without
            // calling the callback.
            if (!ParentViewModel.OpenFileDialogService.ShowDialog())
            {
                return;
            }
            
            // Joins the chosen file's folder and name into one path, e.g. folder C:\Work and name
            // plan.prj give C:\Work\plan.prj.
            _openProjectByFileName(Path.Combine(ParentViewModel.OpenFileDialogService.File.DirectoryName,
                ParentViewModel.OpenFileDialogService.File.Name));
        }
    }
}
