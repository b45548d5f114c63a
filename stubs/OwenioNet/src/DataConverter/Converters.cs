// Stand-in for OwenioNet's converters between Jalmenex protocol bytes and values
// (OwenioNet.DataConverter.Converter). Numbers are big-endian; BCD packs two decimal digits a byte.
using System;
using System.Linq;
using System.Text;
using OwenioNet.DataConverter.Types;

namespace OwenioNet.DataConverter.Converter
{
    internal static class Bytes
    {
        public static byte[] Unsigned(ulong value, int size, FormatStorageType format)
        {
            var result = new byte[size];
            for (var i = size - 1; i >= 0; i--)
            {
                if (format == FormatStorageType.Bcd)
                {
                    result[i] = (byte) (value % 10 | (value / 10 % 10) << 4);
                    value /= 100;
                }
                else
                {
                    result[i] = (byte) value;
                    value >>= 8;
                }
            }
            if (value != 0)
                throw new ArgumentOutOfRangeException(nameof(value), "The value does not fit in " + size + " bytes");
            return result;
        }

        public static ulong Unsigned(byte[] bytes, int offset, int count, FormatStorageType format)
        {
            ulong result = 0;
            foreach (var b in bytes.Skip(offset).Take(count))
            {
                if (format == FormatStorageType.Bcd && ((b >> 4) > 9 || (b & 0x0F) > 9))
                    throw new FormatException("Not a BCD byte: " + b.ToString("X2"));
                result = format == FormatStorageType.Bcd ? result * 100 + (ulong) ((b >> 4) * 10 + (b & 0x0F)) : result << 8 | b;
            }
            return result;
        }

        public static int Size(ulong value, FormatStorageType format)
        {
            var size = 1;
            while ((format == FormatStorageType.Bcd ? value /= 100 : value >>= 8) != 0)
                size++;
            return size;
        }

        public static void CheckSize(byte[] bytes, int size)
        {
            if (bytes == null || bytes.Length < size)
                throw new ArgumentException($"{size} bytes expected, {bytes?.Length ?? 0} given");
        }
    }

    public class ConverterBool
    {
        private readonly BoolValue _values;
        private readonly int _size;

        public ConverterBool(BoolValue values, int size)
        {
            _values = values;
            _size = size;
        }

        public byte[] Convert(bool value) => Bytes.Unsigned(value ? _values.TrueValue : _values.FalseValue, _size, FormatStorageType.Bin);

        public object ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            var raw = Bytes.Unsigned(bytes, 0, _size, FormatStorageType.Bin);
            if (raw == _values.TrueValue)
                return true;
            if (raw == _values.FalseValue)
                return false;
            throw new ArgumentException("Neither the true nor the false value: " + raw);
        }
    }

    public class ConverterI
    {
        private readonly int _size;
        private readonly FormatStorageType _format;

        public ConverterI(int size, FormatStorageType format)
        {
            _size = size;
            _format = format;
        }

        /// <summary>Binary: two's complement. BCD: the top bit of the first byte is the sign.</summary>
        public byte[] Convert(int value)
        {
            if (_format == FormatStorageType.Bin)
            {
                var limit = 1L << (_size * 8 - 1);
                if (value < -limit || value >= limit)
                    throw new ArgumentOutOfRangeException(nameof(value));
                return Bytes.Unsigned((ulong) value & (ulong.MaxValue >> (64 - _size * 8)), _size, _format);
            }
            var result = Bytes.Unsigned((ulong) Math.Abs((long) value), _size, _format);
            if ((result[0] & 0x80) != 0)
                throw new ArgumentOutOfRangeException(nameof(value));
            if (value < 0)
                result[0] |= 0x80;
            return result;
        }

        public long ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            if (_format == FormatStorageType.Bin)
            {
                var raw = Bytes.Unsigned(bytes, 0, _size, _format);
                var shift = 64 - _size * 8;
                return (long) (raw << shift) >> shift;
            }
            var negative = (bytes[0] & 0x80) != 0;
            var copy = bytes.Take(_size).ToArray();
            copy[0] &= 0x7F;
            var magnitude = (long) Bytes.Unsigned(copy, 0, _size, _format);
            return negative ? -magnitude : magnitude;
        }
    }

    public class ConverterU
    {
        private readonly int _size;
        private readonly FormatStorageType _format;

        public ConverterU(int size, FormatStorageType format)
        {
            _size = size;
            _format = format;
        }

        public byte[] Convert(uint value) => Bytes.Unsigned(value, _size, _format);

        public ulong ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            return Bytes.Unsigned(bytes, 0, _size, _format);
        }
    }

    /// <summary>IEEE 754 single, big-endian; a size below 4 drops the low bytes of the mantissa.</summary>
    public class ConverterFloat
    {
        private readonly int _size;

        public ConverterFloat(int size)
        {
            _size = size;
        }

        public byte[] Convert(float value) => BitConverter.GetBytes(value).Reverse().Take(_size).ToArray();

        public float ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            return BitConverter.ToSingle(bytes.Take(_size).Concat(new byte[4 - Math.Min(4, _size)]).Take(4).Reverse().ToArray(), 0);
        }
    }

    /// <summary>A float of size - 2 bytes followed by a 16-bit timestamp.</summary>
    public class ConverterFloatTimestamp
    {
        private readonly ConverterFloat _float;
        private readonly int _size;

        public ConverterFloatTimestamp(int size)
        {
            _size = size;
            _float = new ConverterFloat(size - 2);
        }

        public byte[] Convert(float value) => _float.Convert(value).Concat(new byte[2]).ToArray();

        public FloatTimestamp ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            return new FloatTimestamp(_float.ConvertBack(bytes), (ushort) Bytes.Unsigned(bytes, _size - 2, 2, FormatStorageType.Bin));
        }
    }

    /// <summary>ASCII text; writes are cut or padded with zeros to the size, reads stop at the first zero.</summary>
    public class ConverterAscii
    {
        private readonly int _size;

        public ConverterAscii(int size)
        {
            _size = size;
        }

        public byte[] Convert(string value)
        {
            var bytes = Encoding.ASCII.GetBytes(value ?? string.Empty);
            return _size > 0 ? bytes.Take(_size).Concat(new byte[Math.Max(0, _size - bytes.Length)]).ToArray() : bytes;
        }

        public string ConvertBack(byte[] bytes) => Encoding.ASCII.GetString(bytes.TakeWhile(b => b != 0).ToArray()).TrimEnd();
    }

    /// <summary>
    /// DEC_dot: a header byte with the number of decimal places, then the mantissa in as few
    /// bytes as it needs.
    /// </summary>
    public class ConverterDecDotU
    {
        private readonly FormatStorageType _format;

        public ConverterDecDotU(FormatStorageType format)
        {
            _format = format;
        }

        public byte[] Convert(UnsignedFixedPoint value) =>
            new[] {value.Exponent}.Concat(Bytes.Unsigned(value.Mantissa, Bytes.Size(value.Mantissa, _format), _format)).ToArray();

        public UnsignedFixedPoint ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 2);
            return new UnsignedFixedPoint(Bytes.Unsigned(bytes, 1, bytes.Length - 1, _format), (byte) (bytes[0] & 0x0F));
        }
    }

    /// <summary>DEC_dot_SGND: as DEC_dot, with the sign in the top bit of the header byte.</summary>
    public class ConverterDecDotS
    {
        private readonly FormatStorageType _format;

        public ConverterDecDotS(FormatStorageType format)
        {
            _format = format;
        }

        public byte[] Convert(FixedPoint value)
        {
            var magnitude = (ulong) Math.Abs(value.Signed);
            return new[] {(byte) (value.Exponent | (value.Signed < 0 ? 0x80 : 0))}
                .Concat(Bytes.Unsigned(magnitude, Bytes.Size(magnitude, _format), _format)).ToArray();
        }

        public FixedPoint ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 2);
            var magnitude = (long) Bytes.Unsigned(bytes, 1, bytes.Length - 1, _format);
            return new FixedPoint((ulong) ((bytes[0] & 0x80) != 0 ? -magnitude : magnitude), (byte) (bytes[0] & 0x0F));
        }
    }

    /// <summary>STORED_DOT: a header byte (sign, decimal places), then a two-byte mantissa.</summary>
    public class ConverterStoredDot
    {
        private readonly FormatStorageType _format;

        public ConverterStoredDot(FormatStorageType format)
        {
            _format = format;
        }

        public byte[] Convert(FixedPoint value) =>
            new[] {(byte) (value.Exponent | (value.Signed < 0 ? 0x80 : 0))}
                .Concat(Bytes.Unsigned((ulong) Math.Abs(value.Signed), 2, _format)).ToArray();

        public FixedPoint ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 3);
            var magnitude = (long) Bytes.Unsigned(bytes, 1, 2, _format);
            return new FixedPoint((ulong) ((bytes[0] & 0x80) != 0 ? -magnitude : magnitude), (byte) (bytes[0] & 0x0F));
        }
    }

    /// <summary>
    /// CLK_frm date and time: fields of one byte each (BCD or binary), a four-digit year taking
    /// two. Template 0 orders them year, month, day, hour, minute, second; any other template puts
    /// the time first (hour, minute, second, day, month, year). A size of 6 holds a two-digit year
    /// (2000-2099). Human-readable months and days count from 1, others from 0.
    /// </summary>
    public class ConverterClkFrmDateTime
    {
        private readonly int _size;
        private readonly byte _template;
        private readonly FormatStorageType _format;
        private readonly bool _humanReadable;

        public ConverterClkFrmDateTime(int size, byte template, FormatStorageType format, bool humanReadable)
        {
            _size = size;
            _template = template;
            _format = format;
            _humanReadable = humanReadable;
        }

        private int YearSize => _size >= 7 ? 2 : 1;

        public byte[] Convert(DateTime value)
        {
            var shift = _humanReadable ? 0 : 1;
            var date = Bytes.Unsigned((ulong) (YearSize == 2 ? value.Year : value.Year % 100), YearSize, _format)
                .Concat(new[] {Field(value.Month - shift), Field(value.Day - shift)});
            var time = new[] {Field(value.Hour), Field(value.Minute), Field(value.Second)};
            return (_template == 0 ? date.Concat(time) : time.Concat(date.Reverse())).ToArray();
        }

        public object ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 5 + YearSize);
            var shift = _humanReadable ? 0 : 1;
            var ordered = _template == 0 ? bytes.Take(5 + YearSize).ToArray() : bytes.Skip(3).Take(2 + YearSize).Reverse().Concat(bytes.Take(3)).ToArray();
            var year = (int) Bytes.Unsigned(ordered, 0, YearSize, _format);
            var value = ordered.Skip(YearSize).Select(b => (int) Bytes.Unsigned(new[] {b}, 0, 1, _format)).ToArray();
            return new DateTime(YearSize == 2 ? year : 2000 + year, value[0] + shift, value[1] + shift, value[2], value[3], value[4]);
        }

        private byte Field(int value) => Bytes.Unsigned((ulong) value, 1, _format)[0];
    }

    /// <summary>
    /// CLK_frm time of day: hour, minute, second (template 0) or second, minute, hour (any other
    /// template); a fourth byte holds hundredths.
    /// </summary>
    public class ConverterClkFrmTime
    {
        private readonly int _size;
        private readonly byte _template;
        private readonly FormatStorageType _format;

        public ConverterClkFrmTime(int size, byte template, FormatStorageType format)
        {
            _size = size;
            _template = template;
            _format = format;
        }

        public byte[] Convert(TimeSpan value)
        {
            var fields = new[] {(int) value.TotalHours, value.Minutes, value.Seconds};
            if (_template != 0)
                fields = fields.Reverse().ToArray();
            return fields.Concat(_size > 3 ? new[] {value.Milliseconds / 10} : new int[0])
                .Select(f => Bytes.Unsigned((ulong) f, 1, _format)[0]).ToArray();
        }

        public object ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, _size);
            var fields = bytes.Take(_size).Select(b => (int) Bytes.Unsigned(new[] {b}, 0, 1, _format)).ToArray();
            var hms = _template == 0 ? fields.Take(3).ToArray() : fields.Take(3).Reverse().ToArray();
            return new TimeSpan(0, hms[0], hms[1], hms[2], _size > 3 ? fields[3] * 10 : 0);
        }
    }

    /// <summary>Daylight saving: enabled flag, start month and day, end month and day.</summary>
    public class ConverterDst
    {
        private readonly int _size;

        public ConverterDst(int size)
        {
            _size = size;
        }

        public byte[] Convert(Dst value) =>
            new[] {(byte) (value.Enabled ? 1 : 0), value.StartMonth, value.StartDay, value.EndMonth, value.EndDay}
                .Concat(new byte[Math.Max(0, _size - 5)]).Take(_size).ToArray();

        public object ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 5);
            return new Dst(bytes[0] != 0, bytes[1], bytes[2], bytes[3], bytes[4]);
        }
    }

    /// <summary>A parameter pointer: name hash, then index, both 16-bit.</summary>
    public class ConverterParpoint
    {
        private readonly int _size;

        public ConverterParpoint(int size)
        {
            _size = size;
        }

        public byte[] Convert(Parpoint value) =>
            Bytes.Unsigned(value.Hash, 2, FormatStorageType.Bin).Concat(Bytes.Unsigned(value.Index, 2, FormatStorageType.Bin))
                .Concat(new byte[Math.Max(0, _size - 4)]).Take(Math.Max(_size, 4)).ToArray();

        public object ConvertBack(byte[] bytes)
        {
            Bytes.CheckSize(bytes, 4);
            return new Parpoint((ushort) Bytes.Unsigned(bytes, 0, 2, FormatStorageType.Bin), (ushort) Bytes.Unsigned(bytes, 2, 2, FormatStorageType.Bin));
        }
    }
}
