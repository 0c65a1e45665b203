namespace ALVITIA.Standard.Attributes
{
    /// <summary>
    /// Marks a column property whose column gets an index when the table is created.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class IndexedAttribute : Attribute
    {
    }
}
