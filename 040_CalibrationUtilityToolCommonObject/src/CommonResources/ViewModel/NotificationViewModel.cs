namespace CalibrationUtilityTool.CommonResources.ViewModel
{
    /// <summary>
    /// A notification shown to the user: its title, text and whether the operation succeeded.
    /// </summary>
    public class NotificationViewModel
    {
        public NotificationViewModel(string header, string message, bool isPositive = true)
        {
            Header = header;
            Message = message;
            IsPositive = isPositive;
        }

        public string Header { get; }

        public string Message { get; }

        public bool IsPositive { get; }
    }
}
