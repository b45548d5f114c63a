/*
 * Maps numeric device error codes to localized message text. The static constructor fills it once,
 * and the map is passed to the Modbus value converters.
 */
namespace Adjustment.CommonCommunication.DeviceStructs
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Adjustment.CommonCommunication.Properties;

    using CommonMxCommunication.ExtensionMethods;

    #endregion

    public static class ErrorCodeStringCollection
    {
        #region Constructors and Destructors

        static ErrorCodeStringCollection()
        {
            Strings = new Dictionary<int, string>
                          {
                              {
                                  0, 
                                  ErrorCodeResources.Err
                                  }
                          };
            // Covers codes 0xF0 through 0xFF (240 to 255). The resource key uses the decimal
            // number, so code 0xF3 is looked up as Err243.
            foreach (var error in Enumerable.Range(0xF0, 16))
            {
                // A code whose resource lookup throws is skipped. The dictionary therefore holds
                // only codes that have text, plus the fixed entry for 0.
                try
                {
                    var res = ResourceHelper.GetResourceLookup(typeof(ErrorCodeResources), $"Err{error}");
                    Strings.Add(
                        error, 
                        res);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Public Properties

        public static Dictionary<int, string> Strings { get; private set; }

        #endregion
    }
}
