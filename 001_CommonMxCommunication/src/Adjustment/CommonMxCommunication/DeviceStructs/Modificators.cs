using CommonMxCommunication.DeviceStructs;

namespace Adjustment.CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Modificator headers the device constructor looks for.
    /// </summary>
    public enum Modificators
    {
        Password = ModificatorsValues.Password
    }
}
