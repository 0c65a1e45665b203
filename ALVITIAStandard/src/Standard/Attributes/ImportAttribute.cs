namespace ALVITIA.Standard.Attributes
{
    /// <summary>
    /// Marks a property that is filled when data is imported.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ImportAttribute : Attribute
    {
    }
}
