/*
 * Gathers fixed string keys in one class so every part of the program that stores or looks up
 * these entries spells them the same way; the class only holds constants.
 */
namespace Expressions
{
    public class Constants
    {
        /// <summary>
        /// Необходимые имена ключей для разрешений в карте памяти ОС
        /// </summary>
        public const string FramesStreamResourceName = "FramesStream";
        public const string FirmwareStreamResourceName = "FirmwareStream";
        public const string ParametersResourceName = "Parameters";
        public const string LoaderDeviceVersionName = "LoaderDeviceVersion";
        public const string LoaderVersionName = "LoaderVersion";
        public const string FirmwareVersionName = "FirmwareVersion";
        public const string DeviceName = "DeviceName";
        public const string DevTagValue = "DevTagValue";
        public const string AlgorithmDescriptionResourceName = "AlgorithmDescription";
        /// <summary>
        /// Unlike the neighbouring keys, this value is a file name with an extension rather than a
        /// bare key, so a renamed file must be matched here.
        /// </summary>
        public const string ExternalResourcesFileName = "external.resources";
        public const string ContainersVersion = "ContainersVersion";
        public const string CodePage = "CodePage";
        public const string AdditionalFiles = "AdditionalFiles";
    } 
}
