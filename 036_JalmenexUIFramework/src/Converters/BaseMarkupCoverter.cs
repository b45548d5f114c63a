/*
 * Base class that lets a value converter be used directly as a markup extension in bindings.
 * ProvideValue hands out one shared instance of the concrete converter type T. Subclasses supply
 * Convert and may override ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Jalmenex.UI.Framework.Converters
{
    public abstract class BaseMarkupCoverter<T> : MarkupExtension, IValueConverter
        where T : class, new()
    {
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so every converter type
        /// gets its own single shared instance.
        /// </summary>
        private static T _converter;

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converters that do not override ConvertBack can only be used one-way.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The first use creates the instance, and later uses reuse it, so converters deriving
            // from this must keep no per-binding state.
            return _converter ?? (_converter = new T());
        }
    }
}
