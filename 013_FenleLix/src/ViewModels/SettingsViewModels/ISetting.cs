/*
 * One setting with a caption, change and restart flags, and a save call.
 */
namespace FenleLix.ViewModels.SettingsViewModels
{
    public interface ISetting
    {
        string Caption { get; }
        bool IsChanged { get; }
        bool IsNeedToRestart { get; }
        void SaveChanged();
    }
}
