/*
 * Maps a fixed-point position to a template trigger flag that is true only for an int from -5 to
 * -1.
 */
using Jalmenex.UI.Framework.Converters;
using System;
using System.Globalization;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    public class FixPointPositionToTemplateTrigger : BaseMarkupCoverter<FixPointPositionToTemplateTrigger>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                var value_ = (int) value;
                // Both bounds are exclusive, so -1 gives true while 0 and -6 give false.
                return value_ < 0 && value_ > -6;
            }
            
            return false; 
        }
    }
}
