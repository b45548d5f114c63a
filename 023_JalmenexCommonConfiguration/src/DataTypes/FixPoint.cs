/*
 * Pairs an integer value with a point position as an XML-serializable struct; the copy constructor
 * duplicates both fields, and ToString gives only the type name.
 */
using System;
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.DataTypes
{
    [Serializable]
    public struct FixPoint
    {
        [XmlAttribute]
        public int Value { get; set; }
        [XmlAttribute]
        public int PointPosition { get; set; }

        public FixPoint(int value, int pointPosition)
        {
            Value = value;
            PointPosition = pointPosition;
        }

        public FixPoint(FixPoint value)
        {
            Value = value.Value;
            PointPosition = value.PointPosition;
        }

        public override string ToString()
        {
            return $"{nameof(FixPoint)}";
        }
    }
}
