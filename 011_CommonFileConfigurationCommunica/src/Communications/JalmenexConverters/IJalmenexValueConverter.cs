/*
 * Contract for turning a value into bytes and back, where ConvertBack also receives the previous
 * value.
 */
using System;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    public interface IJalmenexValueConverter
    {
        byte[] Convert(object value);
        object ConvertBack(byte[] bytes, object oldValue);
    }
}
