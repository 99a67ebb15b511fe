// Stand-in for the BigNumber library: whole numbers over System.Numerics.BigInteger; unset fields are 0.
using System;
using System.Numerics;

namespace BigNumber
{
    public struct StdBigNumber : IComparable<StdBigNumber>
    {
        readonly BigInteger value;

        StdBigNumber(BigInteger value) { this.value = value; }
        public StdBigNumber(string digits) : this(BigInteger.Parse(digits)) { }
        public StdBigNumber(int value) : this(new BigInteger(value)) { }

        public static implicit operator StdBigNumber(int value) => new StdBigNumber(value);
        public static StdBigNumber operator +(StdBigNumber a, StdBigNumber b) => new StdBigNumber(a.value + b.value);
        public static StdBigNumber operator -(StdBigNumber a, StdBigNumber b) => new StdBigNumber(a.value - b.value);
        public static StdBigNumber operator *(StdBigNumber a, StdBigNumber b) => new StdBigNumber(a.value * b.value);
        public static bool operator <(StdBigNumber a, StdBigNumber b) => a.value < b.value;
        public static bool operator >(StdBigNumber a, StdBigNumber b) => a.value > b.value;
        public static bool operator <=(StdBigNumber a, StdBigNumber b) => a.value <= b.value;
        public static bool operator >=(StdBigNumber a, StdBigNumber b) => a.value >= b.value;
        public static bool operator ==(StdBigNumber a, StdBigNumber b) => a.value == b.value;
        public static bool operator !=(StdBigNumber a, StdBigNumber b) => a.value != b.value;

        /// <summary>Times a fraction, to six decimals, the rest dropped.</summary>
        public StdBigNumber Times(double factor) => new StdBigNumber(value * new BigInteger(factor * 1e6) / 1000000);
        public bool ISmaller(StdBigNumber other) => value < other.value;
        public int CompareTo(StdBigNumber other) => value.CompareTo(other.value);
        public override bool Equals(object obj) => obj is StdBigNumber other && value == other.value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }
}
