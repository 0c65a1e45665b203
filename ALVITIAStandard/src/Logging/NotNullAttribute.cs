namespace ALVITIA.Logging
{
    /// <summary>
    /// Marks a parameter, field or return value that is never null (a note for readers and
    /// analyzers; nothing checks it at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
