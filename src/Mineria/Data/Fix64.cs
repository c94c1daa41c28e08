using System;

namespace Mineria.Data
{
    /// <summary>
    /// A signed fixed-point number, 32 integer and 32 fraction bits, so that battle arithmetic gives the same
    /// results everywhere. Addition and subtraction saturate at MinValue/MaxValue.
    /// </summary>
    public struct Fix64 : IEquatable<Fix64>
    {
        private const int FractionBits = 32;
        /// <summary>
        /// 1.0 is stored as 2^32, so raw 0x1_8000_0000 means 1.5.
        /// </summary>
        private const long OneRaw = 1L << FractionBits;

        private readonly long _raw;

        private Fix64(long raw)
        {
            _raw = raw;
        }

        public static readonly Fix64 Zero = new Fix64(0);
        public static readonly Fix64 One = new Fix64(OneRaw);
        public static readonly Fix64 MaxValue = new Fix64(long.MaxValue);
        private static readonly Fix64 MinValue = new Fix64(long.MinValue);

        public static Fix64 Min(Fix64 a, Fix64 b)
        {
            // On a tie, a is returned.
            return a._raw <= b._raw ? a : b;
        }

        public int CompareTo(Fix64 other)
        {
            return _raw.CompareTo(other._raw);
        }

        public static Fix64 Ceiling(Fix64 value)
        {
            // The low 32 bits of the two's-complement raw value give the fraction. For -1.5, this
            // gives a fraction of 0.5, the floor -2, and a ceiling of -1.
            long fraction = value._raw & (OneRaw - 1);
            return fraction == 0 ? value : new Fix64(value._raw - fraction) + One;
        }

        /// <summary>
        /// Worked example: for 4.0, n = 4 * 2^64 and the integer root is 2 * 2^32, which is 2.0.
        /// Shifting by FractionBits first keeps the result in the same scale. Negative input
        /// throws.
        /// </summary>
        internal static Fix64 Sqrt(Fix64 value)
        {
            if (value._raw < 0)
                throw new ArgumentOutOfRangeException(nameof(value));
            // The search bit starts at 2^126, the largest even power of two that fits in 128 bits.
            // It is then lowered to at most n.
            UInt128 n = (UInt128)(ulong)value._raw << FractionBits, root = 0, bit = (UInt128)1 << 126;
            while (bit > n)
                bit >>= 2;
            for (; bit != 0; bit >>= 2)
            {
                if (n >= root + bit)
                {
                    n -= root + bit;
                    root = (root >> 1) + bit;
                }
                else
                    root >>= 1;
            }
            return new Fix64((long)root);
        }

        public static Fix64 operator +(Fix64 a, Fix64 b)
        {
            long sum = unchecked(a._raw + b._raw);
            // Overflow when both operands share a sign that the sum lacks.
            if (((a._raw ^ sum) & (b._raw ^ sum)) < 0)
                return a._raw > 0 ? MaxValue : MinValue;
            return new Fix64(sum);
        }

        public static Fix64 operator -(Fix64 a, Fix64 b)
        {
            long difference = unchecked(a._raw - b._raw);
            // Overflow happens only when the operands differ in sign and the result's sign differs
            // from a.
            if (((a._raw ^ b._raw) & (a._raw ^ difference)) < 0)
                return a._raw < 0 ? MinValue : MaxValue;
            return new Fix64(difference);
        }

        public static Fix64 operator *(Fix64 a, Fix64 b)
        {
            // The 128-bit product keeps full precision before the rescale. The shift rounds toward
            // negative infinity. This operator does not saturate: casting to long keeps only the
            // low 64 bits.
            return new Fix64((long)(((Int128)a._raw * b._raw) >> FractionBits));
        }

        public static Fix64 operator /(Fix64 a, Fix64 b)
        {
            // A zero divisor throws DivideByZeroException. Worked example: 1 / 2 gives (2^32 <<
            // 32) / 2^33 = 2^31, which is 0.5.
            return new Fix64((long)(((Int128)a._raw << FractionBits) / b._raw));
        }

        public static bool operator ==(Fix64 a, Fix64 b) { return a._raw == b._raw; }
        public static bool operator !=(Fix64 a, Fix64 b) { return a._raw != b._raw; }
        public static bool operator <(Fix64 a, Fix64 b) { return a._raw < b._raw; }
        public static bool operator >(Fix64 a, Fix64 b) { return a._raw > b._raw; }
        public static bool operator <=(Fix64 a, Fix64 b) { return a._raw <= b._raw; }
        public static bool operator >=(Fix64 a, Fix64 b) { return a._raw >= b._raw; }

        /// <summary>
        /// Only values within the 32-bit integer range survive the shift.
        /// </summary>
        public static explicit operator Fix64(long value) { return new Fix64(value << FractionBits); }
        /// <summary>
        /// The scale is applied in double to keep the float's precision.
        /// </summary>
        public static explicit operator Fix64(float value) { return new Fix64((long)((double)value * OneRaw)); }
        /// <summary>
        /// The fraction beyond 32 bits is truncated toward zero.
        /// </summary>
        public static explicit operator Fix64(double value) { return new Fix64((long)(value * OneRaw)); }
        /// <summary>
        /// This is an arithmetic shift, so it floors: -1.5 becomes -2.
        /// </summary>
        public static explicit operator long(Fix64 value) { return value._raw >> FractionBits; }
        public static explicit operator int(Fix64 value) { return (int)(value._raw >> FractionBits); }
        public static explicit operator float(Fix64 value) { return (float)value._raw / OneRaw; }
        public static explicit operator double(Fix64 value) { return (double)value._raw / OneRaw; }

        public bool Equals(Fix64 other)
        {
            return _raw == other._raw;
        }

        public override bool Equals(object obj)
        {
            return obj is Fix64 && Equals((Fix64)obj);
        }

        public override int GetHashCode()
        {
            return _raw.GetHashCode();
        }
    }
}
