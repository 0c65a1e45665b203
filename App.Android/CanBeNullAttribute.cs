using System;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Marks a method whose result may be null: a hint for the reader and for code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
