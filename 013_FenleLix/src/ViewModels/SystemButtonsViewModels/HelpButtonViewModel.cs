/*
 * Opens a compiled HTML help file matching the user's interface language when the Help menu button
 * or F1 is triggered. The constructor builds a menu button whose async command runs ShowHelp.
 * ShowHelp records the click, builds the file name and starts it, and a failure in building the
 * name or starting the file is shown through the parent window's notification service.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class HelpButtonViewModel : BaseSystemButtonViewModel
    {
        /// <summary>
        /// The {0} slot takes either an empty string or a dot plus a two-letter language code, e.g.
        /// ".en" gives "JALMENEX_Configurator.en.chm".
        /// </summary>
        private const string HelpFileName = "JALMENEX_Configurator{0}.chm";

        /// <summary>
        /// Protected so instances come from Create, where DevExpress ViewModelSource builds the
        /// POCO proxy; ParentViewModel and Button are inherited and set here.
        /// </summary>
        protected HelpButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            // The tooltip shows the title, then the shortcut in parentheses, then the description
            // on a new line; "F1" is written both here and in KeyGesture, so a change must update
            // both.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Title = Resources.HelpTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", 
                    Resources.HelpTxt, 
                    "F1", 
                    Resources.HelpTooltip),
                Command = new AsyncCommand(ShowHelp),
                SmallImageBitmap = Icons16Pixel.Help,
                LargeImageBitmap = Icons32Pixel.Help,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "F1"
            });
        }

        public static HelpButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new HelpButtonViewModel(parentViewModel));
        }

        private async Task ShowHelp()
        {

            // Awaited before the try block, so a failure while sending analytics does not produce
            // the help notification.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.HelpTxt);
            
            try
            {
                //Показываем коректную справку
                var additionalFileNamePart = "." + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                // Russian uses the file name without a suffix: ru-RU gives an empty slot and the
                // base name, while de-DE keeps ".de".
                if (additionalFileNamePart == ".ru")
                {
                    additionalFileNamePart = string.Empty;
                }
                // Any exception while building the name or starting the file, such as the file not
                // being found, goes to the catch below.
                Process.Start(string.Format(HelpFileName, additionalFileNamePart));
            }
            catch (Exception)
            {
                ParentViewModel.NotificationService
                               .CreateCustomNotification(new NotificationViewModel(Resources.HelpCantShowTitle,
                                                                                   string.Format(Resources.HelpCantShowTxt,
                                                                                                 FenleLix.Brand.Properties.Resources.AppTitleMessage),
                                                                                   false))
                               .ShowAsync();
            }

        }
    }
}
