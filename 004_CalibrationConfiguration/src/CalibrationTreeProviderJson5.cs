/*
 * Loads calibration data from a catalog directory in two passes over its top-level files. The
 * first pass stops at the first file the localization deserializer accepts. The second pass stops
 * at the first file that gives a schema-valid calibration tree. Per-file failures are swallowed in
 * both passes, and FileNotFoundException is thrown when no file fits. Localization must succeed
 * before calibration is attempted.
 */
using Calibration.Configuration;
using FenleLix.Localization.Properties;
using System;
using System.IO;
using Calibration.Configuration.CalibrationTree;

namespace Calibration.Configuration
{
    /// <summary>
    /// Представляет собой получателя таблицы калибровки(алгоритмов) для 
    /// датчиков, памяти, вычислителей, каналов и т.д.
    /// </summary>
    public class CalibrationTreeProviderJson5 : ICalibrationTreeProvider
    {
        private ILocalizationDeserializer LocalizationDeserializer { get; }
        private ICalibrationTreeDeserializer CalibrationTreeDeserializer { get; }
        
        public CalibrationTreeProviderJson5()
        {
            LocalizationDeserializer = new LocalizationDeserializer();
            CalibrationTreeDeserializer = new CalibrationTreeDeserializer();

        }

        /// <inheritdoc />
        public CalibrationTree.CalibrationTree DeserializeCalibrationData(string catalogPath)
        {
            // If no localization file is found, this throws and calibration is never read.
            DeserializeLocalization(catalogPath);
            return DeserializeCalibration(catalogPath);
        }

        /// <inheritdoc />
        public  void SetDeviceLanguage(string language)
        {
            // The language is stored on ValueLinker rather than in this instance.
            ValueLinker.DeviceLanguage = language;
        }

        private  void DeserializeLocalization(string catalogPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(catalogPath);

            // GetFiles is not recursive and does not guarantee an order, so with several
            // candidates the winning file can vary.
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                try
                {
                    LocalizationDeserializer.Deserialize(file.FullName);
                }
                catch (Exception)
                {
                    // Any failure counts as "not a localization file", and the loop tries the next
                    // one.
                    continue;
                }

                return;
            }

            // This is reached for an empty directory or when every file was rejected.
            throw new FileNotFoundException(Resources.ConfigurationProtocol_LocalizationFileWasNotFound);
        }

        private CalibrationTree.CalibrationTree DeserializeCalibration(string catalogPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(catalogPath);

            // The count comes from a separate GetFiles call; it is used only to spot the last
            // file.
            int filesCount = directoryInfo.GetFiles().Length;

            int i = 0;
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                try
                {
                    var calibrationTree = CalibrationTreeDeserializer.DeserializeCalibrationFile(file.FullName);

                    // A null tree means the file failed the schema, so the loop moves on.
                    if (calibrationTree != null)
                    {
                        return calibrationTree;
                    }
                }
                catch (Newtonsoft.Json.JsonSerializationException e)
                {
                    // Only a serialization error on the last file is rethrown, carrying its
                    // message. With 3 files, an error at index 2 throws, while an error at index 0
                    // or 1 is skipped.
                    if (i == filesCount - 1)
                    {
                        throw new FileNotFoundException(e.Message);
                    }
                    
                }
                catch (Exception)
                {
                }

                i++;
            }

            // This is reached when no file gives a tree and the last file did not raise a
            // serialization error.
            throw new FileNotFoundException(Resources.ConfigurationProtocol_CalibrationFileWasNotFound);
        }
    }
}
