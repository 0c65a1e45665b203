namespace ALVITIA.Standard.Attributes
{
    /// <summary>
    /// Marks the property that identifies an entry of a JSON data structure.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class KeyAttribute : Attribute
    {
    }
}
