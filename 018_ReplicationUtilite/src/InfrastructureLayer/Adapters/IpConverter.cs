/*
 * A TypeConverter that accepts strings and checks them as dotted-quad IPv4 addresses. It returns
 * the input unchanged rather than a parsed address, and converting to string also returns the
 * value unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ReplicationUtilite.Properties;

namespace ReplicationUtilite.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Адаптер для обработки Ip-адреса
    /// Тип принимаемого значения - строка
    /// </summary>
    public sealed class IpConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var ipRegex =
                new Regex
                    (@"^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
            if (!ipRegex.IsMatch(Convert.ToString(value)))
            {
                throw new FormatException(Resources.IpValidationError);
            }
            return value;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (destinationType == typeof(string))
            {
                return value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
