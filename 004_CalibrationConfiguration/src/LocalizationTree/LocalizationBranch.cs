using System;
using System.Collections.Generic;

namespace Calibration.Configuration.LocalizationTree
{
    /// <summary>
    /// Ветвь файла с языковыми переводами
    /// </summary>
    /// 
    public class LocalizationBranch
    {
        /// <summary>
        /// Все переводы для данного языка
        /// Ключ - сложное имя, хранящееся в GlobalLocalization.Key
        /// Constant.Key
        /// </summary>
        public Dictionary<string, String> Items { get; set; }

        /// <summary>
        /// Items starts as an empty dictionary, so an absent language counts as "no translations".
        /// Keys are compared with case sensitivity.
        /// </summary>
        public LocalizationBranch()
        {
            Items = new Dictionary<string, string>();
        }
    }
}
