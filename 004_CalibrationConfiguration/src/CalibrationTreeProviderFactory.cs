using System;

namespace Calibration.Configuration
{
    public class CalibrationTreeProviderFactory
    {
        public ICalibrationTreeProvider GetInstance(DataTypes.ProviderType providerType)
        {
            switch (providerType)
            {
                case DataTypes.ProviderType.Json5:
                    return new CalibrationTreeProviderJson5();

                default:
                    // Any provider type other than Json5 is rejected.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
