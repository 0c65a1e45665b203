namespace ALVITIA.Standard.Attributes
{
    /// <summary>
    /// Names the table column a model property is stored in; without a name, the column is named
    /// like the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute()
        {
        }

        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
