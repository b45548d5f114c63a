/*
 * Provider formats, where JSON5 is the only member and has the value zero.
 */
namespace Calibration.Configuration.DataTypes
{
    public enum ProviderType
    {
        JSON5 = 0
    }
}
