using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calibration.Configuration.CalibrationTree.Base;
using JetBrains.Annotations;

namespace Calibration.Configuration.CalibrationTree
{
    /// <summary>
    /// Параметры алгоритма
    /// </summary>
    /// 
    [DataContract]
    [Serializable]
    public class CalibrationAlgorithm : Catalog
    {
        /// <summary>
        /// Формула пересчета
        /// </summary>
        /// 
        [DataMember(Name = "formula", IsRequired = true)]
        public int Formula { get; set; }

        /// <summary>
        /// Коэффциенты (значение + матрица)
        /// </summary>
        /// 
        [DataMember(Name = "coeffs", IsRequired = true)]
        public List<CalibrationCoefficient> CalibrationCoefficients { get; set; }

        /// <summary>
        /// Эталонные точки
        /// </summary>
        /// 
        [DataMember(Name = "points", IsRequired = true)]
        public List<CalibrationPoint> CalibrationPoints { get; set; }
    }
}
