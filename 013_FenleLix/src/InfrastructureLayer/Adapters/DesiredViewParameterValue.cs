/*
 * Turns a parameter's value into display text. A null value gives empty text. Integer values are
 * shown in hex or binary when the desired view asks for it. Any other value, or any other view, is
 * formatted with the current culture.
 */
using System;
using System.Globalization;
using Configurer.CommonObjects.ConfigurationClasses;

namespace FenleLix.InfrastructureLayer.Adapters
{
    /// <summary>
    /// A parameter's value as text in the view its description asks for.
    /// </summary>
    public static class DesiredViewParameterValue
    {
        public static string ParameterValueToString(Parameter parameter)
        {
            var value = parameter.Value;
            if (value == null)
                return string.Empty;

            var isInteger = value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
            switch (parameter.DesiredView)
            {
                case ElementDesiredView.Hex when isInteger:
                    // The value is widened to an unsigned 64-bit number before formatting, so 255
                    // gives 0xFF.
                    return "0x" + Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString("X");
                case ElementDesiredView.Bin when isInteger:
                    // The cast to long is needed because the base-2 overload of Convert.ToString
                    // takes signed types. For example, 5 gives 101.
                    return Convert.ToString((long)Convert.ToUInt64(value, CultureInfo.InvariantCulture), 2);
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }
}
