namespace ALVITIA.Standard
{
    /// <summary>
    /// One quantity divided by another (time used of the time available), with its ratio.
    /// </summary>
    public readonly struct Fraction<TNumerator, TDenominator>
    {
        public Fraction(TNumerator numerator, TDenominator denominator, double value)
        {
            Numerator = numerator;
            Denominator = denominator;
            Value = value;
        }

        public TNumerator Numerator { get; }
        public TDenominator Denominator { get; }

        /// <summary>
        /// The ratio; 0 where the denominator is zero.
        /// </summary>
        public double Value { get; }

        public static implicit operator double(Fraction<TNumerator, TDenominator> fraction) => fraction.Value;

        /// <summary>
        /// The ratio in percent, e.g. "112".
        /// </summary>
        public override string ToString() => (Value * 100).ToString("0");
    }
}
