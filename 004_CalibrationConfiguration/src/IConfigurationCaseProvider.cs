using System.Collections.Generic;

namespace Calibration.Configuration
{
    /// <summary>
    /// Интерфейс для работы хранилища с данными о конфигурации
    /// </summary>
    public interface IConfigurationCaseProvider
    {
        /// <summary>
        /// Загружает конфигурацию из указанного файла
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        ConfigurationCase ReadConfiguration(string filePath);

        /// <summary>
        /// Сохраняет конфигурацию и данные в указанный файл
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <param name="data">конфигурация</param>
        void WriteConfiguration(string filePath, ConfigurationCaseMetadata metadata, ConfigurationCase data);

        /// <summary>
        /// Загружает мета-данные из указанного файла
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        ConfigurationCaseMetadata ReadMetaData(string filePath);

        /// <summary>
        /// Загружает мета-данные из переданной последовательности
        /// </summary>
        ConfigurationCaseMetadata ReadMetaData(IEnumerable<string> data);

        /// <summary>
        /// Загружает конфигурацию из переданной последовательности
        /// </summary>
        ConfigurationCase ReadConfiguration(IEnumerable<string> data);
    }
}
