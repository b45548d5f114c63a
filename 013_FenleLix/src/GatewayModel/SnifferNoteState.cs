/*
 * Four display states for a sniffer note, from normal to error.
 */
namespace FenleLix.GatewayModel
{
    public enum SnifferNoteState
    {
        Normal,
        Highlighted,
        Warning,
        Error
    }
}
