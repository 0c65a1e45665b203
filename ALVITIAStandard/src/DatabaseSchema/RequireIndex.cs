namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Whether a declared column gets an index. The schema declarations were written over time
    /// with several names for the same three levels; each alias has the value of its level.
    /// </summary>
    public enum RequireIndex
    {
        /// <summary>No index.</summary>
        None = 0,
        No = None,

        /// <summary>A plain index that lookups on the column may use.</summary>
        Index = 1,
        Yes = Index,
        Normal = Index,
        Optional = Index,
        OPTIONAL = Index,

        /// <summary>An index the lookups on the column depend on (foreign keys).</summary>
        Required = 2,
        REQUIRED = Required,
        MustHave = Required,

        /// <summary>An index over a key that many rows share (n:m link columns).</summary>
        MultipleUnique = 3,
    }
}
