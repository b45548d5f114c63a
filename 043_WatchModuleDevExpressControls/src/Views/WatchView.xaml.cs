namespace WatchModule.DevExpressControls.Views
{
    /// <summary>
    /// The watch list: source device, parameter, value and the last read error.
    /// </summary>
    public partial class WatchView
    {
        public WatchView()
        {
            InitializeComponent();
        }
    }
}
