/*
 * Contract that loads localization data from a path and returns nothing.
 */
namespace Calibration.Configuration
{
    public interface ILocalizationDeserializer
    {
        void Deserialize(string path);
    }
}
