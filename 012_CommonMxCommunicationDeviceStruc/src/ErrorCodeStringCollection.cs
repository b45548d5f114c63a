/*
 * Builds, once on first use of the class, a static map from integer device error codes to
 * description strings. Code 0 gets a general resource string, codes 240 to 255 get resources named
 * after the code, and any code whose lookup or insert throws is left out of the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Properties;

namespace CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Класс-коллекция,содержит строки с описанными ошибками устройства
    /// </summary>
    public static class ErrorCodeStringCollection
    {
        /// <summary>
        /// Строки с описанными ошибками устройства
        /// </summary>
        public static Dictionary<int, String> Strings
        {
            get; private set;
        }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static ErrorCodeStringCollection()
        {
            Strings = new Dictionary<int, string>();
            Strings.Add(0, ErrorCodeResources.Err);

            // Range(240, 16) yields 240 through 255, so code 247 is looked up under the name
            // "Err247".
            foreach (int i in Enumerable.Range(240, 16))
            {
                try
                {
                    var s = ResourceHelper.GetResourceLookup(typeof(ErrorCodeResources), string.Format("Err{0}", i));
                    Strings.Add(i, s);
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
