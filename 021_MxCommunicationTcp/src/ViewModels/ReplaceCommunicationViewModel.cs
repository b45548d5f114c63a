namespace MxCommunicationTcp.ViewModels
{
    /// <summary>
    /// The rebind screen: the device address (shared with device search) and the port of the new
    /// communication.
    /// </summary>
    public class ReplaceCommunicationViewModel
    {
        protected ReplaceCommunicationViewModel(FindDeviceViewModel findDeviceViewModel, PortViewModel portViewModel)
        {
            FindDevice = findDeviceViewModel;
            Port = portViewModel;
        }

        public static ReplaceCommunicationViewModel Create(FindDeviceViewModel findDeviceViewModel, PortViewModel portViewModel)
        {
            return new ReplaceCommunicationViewModel(findDeviceViewModel, portViewModel);
        }

        public FindDeviceViewModel FindDevice { get; }

        public PortViewModel Port { get; }
    }
}
