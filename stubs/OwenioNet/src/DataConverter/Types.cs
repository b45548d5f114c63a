// Stand-in for OwenioNet's data types of the Jalmenex protocol (OwenioNet.DataConverter.Types).
using System;

namespace OwenioNet.DataConverter.Types
{
    public enum FormatStorageType
    {
        Bcd,
        Bin
    }

    /// <summary>The raw words that stand for false and true.</summary>
    public class BoolValue
    {
        public BoolValue(ushort falseValue, ushort trueValue)
        {
            FalseValue = falseValue;
            TrueValue = trueValue;
        }

        public ushort FalseValue { get; }
        public ushort TrueValue { get; }
    }

    /// <summary>Unsigned decimal fixed point: Mantissa * 10^-Exponent.</summary>
    public class UnsignedFixedPoint
    {
        public UnsignedFixedPoint(ulong mantissa, byte exponent)
        {
            Mantissa = mantissa;
            Exponent = exponent;
        }

        public ulong Mantissa { get; }
        public byte Exponent { get; }
    }

    /// <summary>Signed decimal fixed point: the mantissa holds the signed value in two's complement.</summary>
    public class FixedPoint : UnsignedFixedPoint
    {
        public FixedPoint(ulong mantissa, byte exponent) : base(mantissa, exponent)
        {
        }

        /// <summary>The value rounded to the given number of significant digits.</summary>
        public FixedPoint(byte digits, double value) : this(Digits(digits, value, out var exponent), exponent)
        {
        }

        public long Signed => (long) Mantissa;

        public double AsDouble() => Signed / Math.Pow(10, Exponent);

        private static ulong Digits(byte digits, double value, out byte exponent)
        {
            var magnitude = Math.Abs(value);
            var integerDigits = magnitude < 1 ? 1 : (int) Math.Floor(Math.Log10(magnitude)) + 1;
            exponent = (byte) Math.Max(0, digits - integerDigits);
            return (ulong) (long) Math.Round(value * Math.Pow(10, exponent), MidpointRounding.AwayFromZero);
        }
    }

    /// <summary>A float with the device's timestamp (hundredths of a second, 16 bits).</summary>
    public class FloatTimestamp
    {
        public FloatTimestamp(float value, ushort timestamp)
        {
            Value = value;
            Timestamp = timestamp;
        }

        public float Value { get; }
        public ushort Timestamp { get; }
    }

    /// <summary>Daylight saving: on/off, start and end month and day.</summary>
    public class Dst
    {
        public Dst(bool enabled, byte startMonth, byte startDay, byte endMonth, byte endDay)
        {
            Enabled = enabled;
            StartMonth = startMonth;
            StartDay = startDay;
            EndMonth = endMonth;
            EndDay = endDay;
        }

        public bool Enabled { get; }
        public byte StartMonth { get; }
        public byte StartDay { get; }
        public byte EndMonth { get; }
        public byte EndDay { get; }

        public override string ToString() => Enabled ? $"{StartDay:00}.{StartMonth:00}-{EndDay:00}.{EndMonth:00}" : "off";
    }

    /// <summary>A pointer to a device parameter: its name hash and index.</summary>
    public class Parpoint
    {
        public Parpoint(ushort hash, ushort index)
        {
            Hash = hash;
            Index = index;
        }

        public ushort Hash { get; }
        public ushort Index { get; }

        public override string ToString() => $"0x{Hash:X4}[{Index}]";
    }
}
