using System;
using System.Collections.Generic;

namespace ALVITIA
{
    public static class DistanceExtensions
    {
        public static Distance Sum<T>(this IEnumerable<T> source, Func<T, Distance> selector)
        {
            var total = Distance.ZERO;
            foreach (var item in source)
            {
                total += selector(item);
            }
            return total;
        }

        public static Distance Max(this (Distance a, Distance b) pair) => pair.a >= pair.b ? pair.a : pair.b;

        public static Distance Clamp(this Distance value, Distance min, Distance max) => value < min ? min : (value > max ? max : value);
    }
}
