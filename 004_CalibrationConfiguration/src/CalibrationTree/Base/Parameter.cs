/*
 * Base class for valued tree elements. It reads a value type name, a default value and a
 * communication setting from the data contract, and also holds a current value and a backup value
 * that exist only at runtime.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.Communications;
using Calibration.Configuration.DataTypes;
using Newtonsoft.Json;

namespace Calibration.Configuration.CalibrationTree.Base
{
    [Serializable]
    [DataContract]
    public class Parameter : Node
    {
        [DataMember(Name = "valueType")]
        public string ValueType { get; set; }

        [DataMember(Name = "defValue")]
        public object DefaultValue { get; set; }

        [DataMember(Name = "com")]
        public Communication Communication { get; set; }

        /// <summary>
        /// BackupValue and Value have no DataMember attribute, so the data contract serializer
        /// neither reads nor writes them.
        /// </summary>
        public object BackupValue { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Returns "DecimalWithErrorCode" only when ValueType is exactly that string, compared
        /// case-sensitively. Any other value, null included, yields an empty string.
        /// </summary>
        public string DesiredView
        {
            get
            {
                if (ValueType != "DecimalWithErrorCode")
                {
                    return string.Empty;
                }

                return "DecimalWithErrorCode";
            }
        }
    }
}
