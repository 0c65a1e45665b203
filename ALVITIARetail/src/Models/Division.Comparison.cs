namespace ALVITIA.Models
{
    public readonly partial struct Division
    {
        /// <summary>
        /// Orders by title (current culture, ignoring case), then by id, so equal records sort
        /// together.
        /// </summary>
        public int CompareTo(Division other)
        {
            var result = string.Compare(this.division_title, other.division_title, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : ((long)this.division_id).CompareTo((long)other.division_id);
        }

        /// <summary>
        /// From the id alone, like Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.division_id.GetHashCode();
        }
    }
}
