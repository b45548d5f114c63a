using System;
using System.Runtime.Serialization;

namespace Calibration.Configuration.LocalizationTree
{
    /// <summary>
    /// Структура файла язуковых переводов
    /// </summary>
    /// 
    [DataContract]
    [Serializable]
    public class Localization
    {
        /// <summary>
        /// Ветвь с англйскими переводами
        /// </summary>
        /// 
        public LocalizationBranch En { get; set; }

        /// <summary>
        /// Ветвь с русскими переводами
        /// </summary>
        /// 
        public LocalizationBranch Ru { get; set; }

        /// <summary>
        /// Ветвь с немецкими переводами
        /// </summary>
        /// 
        public LocalizationBranch De { get; set; }

        /// <summary>
        /// Ветвь с украинскими переводами
        /// </summary>
        /// 
        public LocalizationBranch Uk { get; set; }

        /// <summary>
        /// Every branch starts out empty rather than null. This lets ValueLinker call Items.Any()
        /// on a branch missing from the file without a null check.
        /// </summary>
        public Localization()
        {
            En = new LocalizationBranch();
            Ru = new LocalizationBranch();
            De = new LocalizationBranch();
            Uk = new LocalizationBranch();
        }
    }
}
