/*
 * Drives the configurer's main window view model through its ribbon buttons and checks the project
 * model and user settings that result. A scripted user answers questions, picks files and handles
 * dialogs. Each test builds its own Configurer and presses buttons through Press, so async
 * commands finish before the asserts run. The asserts then read what the scripted user was asked
 * or shown. The toolbar lists are indexed by position, so the tests depend on the order of the
 * file, device and page header buttons. Files go in a fresh folder per test instance, and the
 * settings test restores the shared user settings when it ends.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using FenleLix.ViewModels.AddDevicesViewModels;
using FenleLix.ViewModels.SettingsViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace ConfigurerProjects.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test writes into its own folder
        /// named by a fresh GUID and never sees another test's files.
        /// </summary>
        private readonly string _folder = Path.Combine("/tmp/ConfigurerProjects.Tests", Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Directory.CreateDirectory(_folder);
        }

        /// <summary>A ribbon button pressed: its command runs to its end.</summary>
        internal static void Press(FenleLix.ViewModels.MenuButtonViewModel button)
        {
            // A disabled command fails the test here, with the button's title as the message,
            // instead of silently doing nothing.
            Assert.True(button.Command.CanExecute(null), button.Title);
            // AsyncCommand.Execute would return before its work ends; ExecuteAsync().Wait() blocks
            // until it finishes, so the asserts after Press see the final state.
            if (button.Command is AsyncCommand command)
                command.ExecuteAsync().Wait();
            else
                button.Command.Execute(null);
        }

        [Fact]
        public void ProjectIsSavedAndOpenedBackAndAnUnsavedChangeAsksBeforeANewOne()
        {
            var configurer = new Configurer();
            var model = configurer.Model;
            var path = Path.Combine(_folder, "line1" + Resources.ProjectFileExtension);
            model.Project.DeviceGroupName = "Boiler room";
            model.Project.ProjectName = "line0";
            // Setting fields on the project marks the view model as changed, and that is what
            // makes New ask below.
            Assert.True(configurer.ViewModel.IsChanged);

            // Unsaved: New asks; Cancel keeps the project.
            configurer.User.Answer = MessageResult.Cancel;
            // Index 0 is New; with Answer set to Cancel, the single save question is recorded and
            // the project is left untouched.
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Equal(new[] {Resources.SaveProjectDescriptionChanged}, configurer.User.Questions);
            Assert.Equal("Boiler room", model.Project.DeviceGroupName);

            // Save as, cancelled in the dialog: nothing is written and the change stays unsaved.
            configurer.User.FileToPick = null;
            // Index 3 is Save as; a null FileToPick acts as a cancelled file dialog.
            Press(configurer.ViewModel.ToolbarFileItems[3]);
            Assert.True(configurer.ViewModel.IsChanged);

            // Save as: the file the user picks.
            configurer.User.FileToPick = path;
            Press(configurer.ViewModel.ToolbarFileItems[3]);
            Assert.True(File.Exists(path));
            Assert.Equal(path, model.ProjectFilePath);
            // Saving renames the project after the chosen file, so ProjectName goes from line0 to
            // line1, the file name without its extension.
            Assert.Equal("line1", model.Project.ProjectName);
            Assert.False(configurer.ViewModel.IsChanged);

            // New: saved, so no question.
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            // Still one question in all: the earlier one came from the cancelled New, and this New
            // asked nothing.
            Assert.Single(configurer.User.Questions);
            Assert.Null(model.Project.DeviceGroupName);
            Assert.Equal(string.Empty, model.ProjectFilePath);

            // Open: the same project again.
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            // FileToPick still holds path, so Open (index 1) loads the saved file back, restoring
            // the path, both names and the project name in the window title.
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal(("line1", "Boiler room"), (model.Project.ProjectName, model.Project.DeviceGroupName));
            Assert.Contains("line1", configurer.ViewModel.WindowTitle);

            // A file of another kind is refused with a notice, and the project stays.
            File.WriteAllText(path + ".txt", "");
            configurer.User.FileToPick = path + ".txt";
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Single(configurer.User.Notifications);

            // A project file that cannot be read leaves the open project and its path.
            var broken = Path.Combine(_folder, "broken" + Resources.ProjectFileExtension);
            // Here the extension is right but the content is not a project, so reading fails, and
            // both the open project and its path are kept.
            File.WriteAllText(broken, "not a project");
            configurer.User.FileToPick = broken;
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal("line1", model.Project.ProjectName);
        }

        [Fact]
        public void IpDistributionRunsTheDhcpServerAndHandsOutNothing()
        {
            var configurer = new Configurer();
            // The wizard is captured from the dialog request; returning null as the dialog result
            // closes it without adding anything.
            AddDeviceMainViewModel wizard = null;
            configurer.User.InDialog = vm =>
            {
                wizard = (AddDeviceMainViewModel) vm;
                return null;
            };

            // Index 2 of the device buttons opens the add devices wizard in IP distribution mode.
            Press(configurer.ViewModel.ToolbarDeviceItems[2]);

            Assert.IsType<IpDistributionViewModel>(wizard.SearchViewModel);
            var selection = (DevicesSelectionViewModel) wizard.DevicesViewModel;
            // No device asks for an address, so the grid stays empty, Add stays disabled and the
            // project gets no devices.
            Assert.Empty(selection.GridViewModel.FoundedDevices);
            Assert.False(selection.AddDevicesCommand.CanExecute(null));
            Assert.Empty(configurer.Model.Project.Devices);
        }

        [Fact]
        public void SettingsSaveTheChosenLanguageAndTheRestartAsksAboutAnUnsavedProjectFirst()
        {
            var configurer = new Configurer();
            var userSettings = Configurer.UserSettings;
            var saved = (string) userSettings["CurrentCulture"];
            // Choosing the language that is not saved forces the stored value to change for the
            // assert to pass, whichever value a previous run left.
            var language = saved == "de" ? "en" : "de";
            configurer.Model.Project.DeviceGroupName = "Boiler room";
            // Cancel answers the save question asked before the restart, so no restart happens.
            configurer.User.Answer = MessageResult.Cancel;
            configurer.User.InDialog = vm =>
            {
                var settings = (SettingsViewModel) vm;
                // The settings view's own window service.
                ((ISupportServices) settings).ServiceContainer.RegisterService(configurer.User);
                settings.Settings.OfType<LocalizationSetting>().Single().SelectedLanguage = language;
                // Applying saves the settings and leads to the restart question; Wait keeps the
                // dialog callback synchronous.
                settings.ApplyCommand.ExecuteAsync().Wait();
                return null;
            };
            try
            {
                Press(configurer.ViewModel.ToolbarFileItems[4]);

                // Reload rereads the stored settings, so the assert checks what was written rather
                // than the in-memory value.
                userSettings.Reload();
                Assert.Equal(language, userSettings["CurrentCulture"]);
                Assert.Equal(1, configurer.User.Closed);
                // Cancel at the question: no restart, the project stays as it is.
                Assert.Equal(new[] {Resources.SaveProjectDescriptionChanged}, configurer.User.Questions);
                Assert.True(configurer.ViewModel.IsChanged);
            }
            finally
            {
                // User settings outlive the test, so the original language is put back even when
                // an assert fails.
                userSettings["CurrentCulture"] = saved;
                // The language is saved with the other settings: the firmware choice the tests set is its default
                // (project devices only), so no later test's start looks at the firmware feed.
                userSettings["IsNeedToShowProjectDevicesOnly"] = true;
                userSettings.Save();
            }
        }

        [Fact]
        public void HelpWithoutItsFileTellsTheUserAndAboutNamesTheVersionAndSupport()
        {
            var configurer = new Configurer();
            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // The help file's name depends on the UI culture, so the culture is pinned to English
            // for the press and restored in finally.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
            try
            {
                // JALMENEX_Configurator.en.chm is not beside the exe.
                Press(configurer.ViewModel.ToolbarPageHeaderItems[0]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            }
            // The missing help file yields exactly one notification, and its header is the help
            // error title.
            var notice = Assert.IsType<FenleLix.ViewModels.NotificationViewModel>(Assert.Single(configurer.User.Notifications));
            Assert.Equal(Resources.HelpCantShowTitle, notice.Header);

            // What the about box shows.
            var exe = Path.Combine(Configurer.ExeFolder, "FenleLix.exe");
            // The about box version must equal the product version stamped into the executable in
            // the exe folder.
            Assert.Equal(System.Diagnostics.FileVersionInfo.GetVersionInfo(exe).ProductVersion, FenleLix.AppInformation.AppVersionString);
            Assert.Equal("Jalmenex technical support: support@jalmenex.example", FenleLix.AppInformation.TechSupportAddress);
        }
    }
}
