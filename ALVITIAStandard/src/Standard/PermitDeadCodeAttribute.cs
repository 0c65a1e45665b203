namespace ALVITIA.Standard
{
    /// <summary>
    /// Marks code that may never run in some editions (an edition's fixed answer), so that
    /// dead-code analysis leaves it alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PermitDeadCodeAttribute : Attribute
    {
    }
}
