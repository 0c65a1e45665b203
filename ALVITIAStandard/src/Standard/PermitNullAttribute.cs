using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Marks a parameter, property or return value that may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Method | AttributeTargets.Field)]
    public sealed class PermitNullAttribute : Attribute
    {
    }
}
