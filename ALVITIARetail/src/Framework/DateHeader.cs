using System;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Group key of list entries of one day; the header shows the date.
    /// </summary>
    public sealed class DateHeader : IEquatable<DateHeader>
    {
        public DateHeader(DateTime date)
        {
            Date = date.Date;
        }

        public DateTime Date { get; }

        public bool Equals(DateHeader other) => other != null && Date == other.Date;

        public override bool Equals(object obj) => Equals(obj as DateHeader);

        public override int GetHashCode() => Date.GetHashCode();

        public override string ToString() => Date.ToString("dddd, dd.MM.yyyy");
    }
}
