namespace Expressions
{
    using System;

    /// <summary>
    /// Класс представляющий дополнительный файл памяти
    /// </summary>
    [Serializable]
    public sealed class AdditionalFile
    {
        /// <summary>
        /// Инициализировать экземпляр класса AdditionalFile
        /// </summary>
        /// <param name="address">Адрес</param>
        /// <param name="name">Имя файла</param>
        /// <param name="data">Данные файла</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public AdditionalFile(int address, string name, byte[] data)
        {
            // The address must be positive; zero is rejected. The name and data may be empty but
            // must not be null.
            if (address <= 0)
            {
                throw new ArgumentOutOfRangeException("address");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this.Address = address;
            this.Name = name;
            // The array is stored by reference. Callers can still change its contents through
            // Data, even though the property is get-only.
            this.Data = data;
        }

        /// <summary>
        /// Получить адрес
        /// </summary>
        public Int32 Address
        {
            get;
        }

        /// <summary>
        /// Получить имя файла
        /// </summary>
        public String Name
        {
            get;
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        public Byte[] Data
        {
            get;
        }
    } 
}
