namespace ALVITIA.Standard
{
    /// <summary>
    /// Marks a service as belonging to a scope value, e.g. <c>[ServiceScope("Platform", "Android")]</c>.
    /// A wrapper on which <see cref="Wrapper.ExcludeServiceScope"/> excluded that scope value does not
    /// register the service. A service in a namespace part "Platform&lt;Name&gt;" (ALVITIA.PlatformAndroid)
    /// is in the scope ("Platform", "&lt;Name&gt;") without the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ServiceScopeAttribute : Attribute
    {
        public ServiceScopeAttribute(string scope, string value)
        {
            Scope = scope;
            Value = value;
        }

        public string Scope { get; }
        public string Value { get; }
    }
}
