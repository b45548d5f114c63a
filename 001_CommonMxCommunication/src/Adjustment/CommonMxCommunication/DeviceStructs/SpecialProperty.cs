namespace Adjustment.CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// First byte of a password modificator: the parameter holds a password.
    /// </summary>
    public enum SpecialProperty : byte
    {
        Password = 1
    }
}
