namespace ReplicationUtilite
{
    /// <summary>
    /// Страница настроек связи, на которой опрашивается прибор.
    /// </summary>
    public interface IPortSettingsPresenter
    {
        bool ContainsPortSettingsErrors();

        string ErrorMessage { set; }

        string ConnectingError { set; }

        string Error { get; }

        string DeviceState { set; }

        string PortName { get; }

        /// <summary>The password entered for a protected device.</summary>
        string Password { get; }

        void UpdatePortDescription(string deviceVersionError);
    }
}
