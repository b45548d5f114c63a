namespace TransportLevel.Converters
{
    /// <summary>
    /// Преобразование значения параметра в байты кадра и обратно.
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>Bytes of the value as the frame carries them.</summary>
        byte[] ConvertFrom(object value);

        /// <summary>Value of the bytes a frame carried.</summary>
        object ConvertTo(object data);
    }
}
