using System.Runtime.Serialization;

namespace FenleLix.Classes
{
    /// <summary>
    /// Contents of the "UpdateInfo" file (<see cref="AppInformation.IsUpdateChackeEnabledFilePath"/>)
    /// that the configurer and the updater share: whether updates are looked for at start.
    /// </summary>
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public bool IsAutoCheckEnabled { get; set; } = true;
    }
}
