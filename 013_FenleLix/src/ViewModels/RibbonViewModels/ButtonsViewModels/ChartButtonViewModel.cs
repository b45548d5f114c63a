/*
 * Builds the ribbon button for the separate chart program, reached through the main window's
 * graphics-utility communication service. The button is shown only if the service reports itself
 * enabled when the button is made. It can run only while the service is enabled and started. A
 * click reports itself, then either activates an already connected chart or asks the service to
 * open one with a new initial chart model.
 */
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using Jalmenex.GraphicsUtility.Models;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка "График": starts the chart program, or brings it forward when it is connected.
    /// </summary>
    [POCOViewModel]
    public class ChartButtonViewModel : BaseRibbonButtonViewModel
    {
        public ChartButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(OpenChart, CanBeExecuted),
                Title = Resources.ChartButtonTitle,
                EnabledTooltip = Resources.ChartButtonTitle,
                SmallImageBitmap = Icons16Pixel.AddToChart,
                LargeImageBitmap = Icons32Pixel.AddToChart,
                IsVisible = ParentViewModel.GraphicsUtilityCommunicationService.IsEnabled(),
                IsEnabled = true
            });
        }

        public static ChartButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ChartButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            var service = ParentViewModel.GraphicsUtilityCommunicationService;
            // The null check comes first, so IsEnabled and IsStarted are never called on a missing
            // service.
            return service != null && service.IsEnabled() && service.IsStarted();
        }

        private async Task OpenChart()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.ChartButtonTitle);
            var service = ParentViewModel.GraphicsUtilityCommunicationService;
            // A connected chart is only activated, so a click never opens a second one.
            if (service.IsConnected())
                service.ActivateChart();
            else
                service.OpenChart(new InitialChartModel());
        }
    }
}
