/*
 * Maps a provider type to a new calibration tree provider; only JSON5 is supported, and any other
 * value throws ArgumentOutOfRangeException.
 */
using System;

namespace Calibration.Configuration
{
    public class CalibrationTreeProviderFactory
    {
        public ICalibrationTreeProvider GetInstance(DataTypes.ProviderType providerType)
        {
            switch (providerType)
            {
                case DataTypes.ProviderType.JSON5:
                    // Each call builds a new provider, which in turn loads the schema again.
                    return new CalibrationTreeProviderJson5();

                default:
                    // Any provider type other than JSON5 is rejected.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
