/*
 * Fixed-point number stored as an integer Value and a PointPosition, both written as XML
 * attributes. Being a struct, it is copied on assignment, so the copy constructor gives the same
 * result as plain assignment.
 */
using System;
using System.Xml.Serialization;

namespace Calibration.Configuration.DataTypes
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

        public override string ToString() => "FixPoint";
    }
}
