/*
 * Builds the About entry of the system buttons: a menu button whose command first reports the
 * click to analytics and then opens the About box as a modal window. Both the button and this view
 * model are created as DevExpress POCO proxies.
 */
using System.Threading.Tasks;
using System.Windows;
using Configurer.CommonObjects.ConfigurationClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using FenleLix.Views;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class AboutButtonViewModel : BaseSystemButtonViewModel
    {
        protected AboutButtonViewModel()
        {
            // The tooltip puts the About title on the first line and the tooltip text on the
            // second; the button starts visible and enabled.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Title = Resources.AboutTxt,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.AboutTxt, Resources.AboutTooltip),
                Command = new AsyncCommand(() => ShowAbout()),
                SmallImageBitmap = Icons16Pixel.About,
                LargeImageBitmap = Icons32Pixel.About,
                IsVisible = true,
                IsEnabled = true
            });
        }

        public static AboutButtonViewModel Create()
        {
            return ViewModelSource.Create(() => new AboutButtonViewModel());
        }

        private static async Task ShowAbout()
        {
            // The analytics call is awaited first, so the dialog opens only after it completes,
            // and ShowDialog then blocks until the window closes.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.AboutTxt);

            var comWind = new AboutBoxWindow();
            comWind.ShowDialog();
        }
    }

    public abstract class BaseSystemButtonViewModel
    {
        protected MainWindowViewModel ParentViewModel { get; set; }
        public MenuButtonViewModel Button { get; set; }
    }
}
