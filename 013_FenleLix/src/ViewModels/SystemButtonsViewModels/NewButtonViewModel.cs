/*
 * Starts a fresh project from the New menu button or Ctrl+N. NewProjectAsync records the click,
 * then asks the change-check service whether it may go on. Only after a true answer does it
 * replace the model's project and announce that the window title changed.
 */
using System;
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
    public class NewButtonViewModel : BaseSystemButtonViewModel
    {
        private readonly ICheckProjectForChangesService _checkProjectForChangesService;

        /// <summary>
        /// The change-check service is validated first, so when both arguments are null the
        /// exception names that service.
        /// </summary>
        protected NewButtonViewModel(MainWindowViewModel parentViewModel,
            ICheckProjectForChangesService checkProjectForChangesService)
        {
            _checkProjectForChangesService = checkProjectForChangesService ?? throw new ArgumentNullException(
                                                 nameof(checkProjectForChangesService));
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(NewProjectAsync),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.NewTxt, "Ctrl+N", Resources.NewProjectTooltip),
                Title = Resources.NewTxt,
                SmallImageBitmap = Icons16Pixel.NewProject,
                LargeImageBitmap = Icons32Pixel.NewProjectLeftAllign,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+N"
            });
        }

        /// <summary>
        /// Goes through ViewModelSource so callers get the DevExpress POCO proxy rather than the
        /// protected class itself.
        /// </summary>
        public static NewButtonViewModel Create(MainWindowViewModel parentViewModel,
            ICheckProjectForChangesService checkProjectForChangesService)
        {
            return ViewModelSource.Create(() => new NewButtonViewModel(parentViewModel, checkProjectForChangesService));
        }

        private async Task NewProjectAsync()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.NewTxt);

            // A false result leaves the current project untouched and skips the title update.
            if (!await _checkProjectForChangesService.CheckProjectForChangesAsync())
            {
                return;
            }

            ParentViewModel.Model.NewProject();
            // Raised after NewProject so bindings on WindowTitle are told to re-read it for the
            // replaced project.
            ParentViewModel.RaisePropertyChanged(vm => vm.WindowTitle);
        }
    }
}
