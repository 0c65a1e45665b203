namespace ALVITIA
{
    public static class DayNumberExtensions
    {
        public static DayNumber Min(this (DayNumber a, DayNumber b) pair) => pair.a <= pair.b ? pair.a : pair.b;
    }
}
