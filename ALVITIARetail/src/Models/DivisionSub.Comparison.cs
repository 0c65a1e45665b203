namespace ALVITIA.Models
{
    public readonly partial struct DivisionSub
    {
        /// <summary>
        /// Orders by title (current culture, ignoring case), then by id, so equal records sort
        /// together.
        /// </summary>
        public int CompareTo(DivisionSub other)
        {
            var result = string.Compare(this.division_sub_title, other.division_sub_title, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : ((long)this.division_sub_id).CompareTo((long)other.division_sub_id);
        }

        /// <summary>
        /// From the id alone, like Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.division_sub_id.GetHashCode();
        }
    }
}
