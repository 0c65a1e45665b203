namespace ALVITIA
{
    public static class DegreeExtensions
    {
        /// <summary>
        /// Meters along a meridian per degree of latitude (mean earth radius).
        /// </summary>
        public const double MetersPerDegree = System.Math.PI / 180d * 6_371_000d;

        extension(double degrees)
        {
            /// <summary>
            /// A difference of degrees as meters along a meridian (close enough to compare nearby
            /// points).
            /// </summary>
            public double Meters => degrees * MetersPerDegree;
        }
    }
}
