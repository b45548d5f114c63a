/*
 * Drives the ribbon's paste-values button. The button is enabled only while the clipboard holds a
 * value that can be pasted onto a parameter of at least one selected device. The clipboard comes
 * from AddClipboardReference rather than the constructor. Pressing the button logs analytics and
 * then sends the selection in a DevicePasteMessage, so the actual paste is done by whatever
 * receives that message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Messages;
using FenleLix.Localization.Properties;
using UIThemes;
using BrandResources = FenleLix.Brand.Properties.Resources;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class PasteDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// Stays null until AddClipboardReference is called, and while it is null CanBeExecuted
        /// returns false.
        /// </summary>
        private Clipboard Clipboard { get; set; }

        public PasteDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;

            // The button starts disabled, and Ctrl+V triggers the same command that CanBeExecuted
            // guards.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(PasteSelectedDevice, CanBeExecuted),
                Title = Resources.PasteValuesTxt,
                SmallImageBitmap = Icons16Pixel.Paste,
                LargeImageBitmap = Icons32Pixel.Paste,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "Ctrl+V"
            });
        }

        /// <summary>
        /// Creating the instance through ViewModelSource produces DevExpress's runtime-generated
        /// POCO subclass instead of a plain instance.
        /// </summary>
        public static PasteDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new PasteDeviceButtonViewModel(parentViewModel));
        }

        public void AddClipboardReference(Clipboard clipboard)
        {
            Clipboard = clipboard;
        }

        private bool CanBeExecuted()
        {
            // Compares the device's protocol name with the brand's file-configuration protocol
            // name, ignoring case, to choose which matching rule applies below.
            bool IsJalmenexProtocol(Device device) => string.Equals(device.DeviceCommunication.ProtocolName,
                BrandResources.FileConfigurationProtocolName, StringComparison.CurrentCultureIgnoreCase);

            // A null or empty selection, a missing clipboard or an empty clipboard disables the
            // button at once.
            if (SelectedDevices == null || !SelectedDevices.Any() || Clipboard==null || Clipboard?.Length<1)
                return false;

            var anyOtherProtocolPasteAvailable = false;

            foreach (var item in SelectedDevices)
            {
                // For these devices one pasteable parameter is enough, so the method returns true
                // without checking the remaining devices.
                if (IsJalmenexProtocol(item.Device))
                {
                    foreach (Parameter p in item.Device.AllDeviceParameters)
                    {
                        // A parameter that has an AdditionalIdOption is looked up in the clipboard
                        // by the first such option's Id instead of by its communication Id.
                        if (p.Options.Any(option => option.GetType() == typeof(AdditionalIdOption)))
                        {
                            var itemAddId = Clipboard.GetClipboardItemByAdditionalId((p.Options
                                .FirstOrDefault(option => option.GetType() == typeof(AdditionalIdOption)) as
                                AdditionalIdOption)?.Id);

                            if (itemAddId != null && p.IsPasteAvailable(itemAddId as Parameter))
                                return true;
                        }
                        else
                        {
                            if (Clipboard.GetClipboardItemById(p.CommunicationParameters.Id) != null && p.IsPasteAvailable(Clipboard.GetClipboardItemById(p.CommunicationParameters.Id) as Parameter))
                                return true;
                        }
                    }
                }
                else
                {
                    // Other protocols match by communication Id only and also require
                    // Clipboard.Head. The |= keeps an earlier device's true, so one qualifying
                    // device is enough to enable the button.
                    anyOtherProtocolPasteAvailable |= Clipboard.Head != null && item.Device.AllDeviceParameters.Where(parameter => Clipboard.GetClipboardItemById(parameter.CommunicationParameters.Id) != null).Any(parameter => parameter.IsPasteAvailable(Clipboard.GetClipboardItemById(parameter.CommunicationParameters.Id) as Parameter));
                }
            }

            return anyOtherProtocolPasteAvailable;
        }

        private async Task PasteSelectedDevice()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters, Resources.PasteValuesTxt);
            Messenger.Default.Send(new DevicePasteMessage(SelectedDevices));
        }
    }
}
