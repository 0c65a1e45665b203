namespace ALVITIA.Models
{
    public readonly partial struct DivisionCluster
    {
        /// <summary>
        /// Orders by title (current culture, ignoring case), then by id, so equal records sort
        /// together.
        /// </summary>
        public int CompareTo(DivisionCluster other)
        {
            var result = string.Compare(this.division_cluster_title, other.division_cluster_title, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : ((long)this.division_cluster_id).CompareTo((long)other.division_cluster_id);
        }

        /// <summary>
        /// From the id alone, like Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.division_cluster_id.GetHashCode();
        }
    }
}
