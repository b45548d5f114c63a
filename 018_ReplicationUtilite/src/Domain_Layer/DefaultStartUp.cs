/*
 * Builds and runs the application's UI as a chain of pages: a hello page, then a port settings
 * page, then a load-project page, with each view model given the next page to move to. The first
 * page is wrapped in a MainViewModel with a bold caption font and shown in a MainForm until the
 * form closes. The pages and the font are then disposed, even if startup throws.
 */
using ReplicationUtilite.Factories;
using ReplicationUtilite.Infrastructure.Details;
using ReplicationUtilite.InfrastructureLayer.Adapters;
using ReplicationUtilite.ViewModels;
using ReplicationUtilite.Views;
using System.Drawing;
using System.IO.Ports;
using System.Resources;
using System.Windows.Forms;

namespace ReplicationUtilite.Domain_Layer
{
    sealed class DefaultStartUp : BaseStartUp
    {
        /// <summary>
        /// The raw ResourceManager is wrapped in a ResourcesRepository here, so callers pass the
        /// manager and the base class receives the repository.
        /// </summary>
        public DefaultStartUp(SerialPort serialPort, Device device, TransmitterLazySingleton transmitterSingleton, ResourceManager resourceManager) : base(serialPort, device, transmitterSingleton, new ResourcesRepository(resourceManager)) { }

        override internal void Run()
        {
            // Set the font of the main form.
            Font font = new Font(SystemFonts.CaptionFont, FontStyle.Bold);

            // Create the graph of MVVM objects.
            HelloPage startPage = new HelloPage(
                                        new HelloViewModel(_resourceLoader,
                                        new PortSettingsPage(
                                            new PortSettingsViewModel(_transmitterSingleton, _serialPort, _device, _verificationDeviceController,
                                            new LoadProjectPage(
                                                new LoadProjectPageViewModel(_resourceLoader, _transmitterSingleton.GetInstance(), _device, _verificationDeviceController, _serialPort)
                                            )
                                        )))                               
                                    );

            // Application.Run blocks until the window closes, so the finally block runs only after
            // the UI exits, or earlier if creating the view model or form throws.
            try
            {
                MainViewModel main = new MainViewModel(startPage, font);

                MainForm window = new MainForm(main);

                Application.Run(window);
            }
            finally
            {
                // Free the resources of the pages.
                startPage.GetPages().Dispose();

                // Free the resources of the font.
                font.Dispose();
            }
        }
    }
}
