namespace ALVITIA.Standard
{
    /// <summary>
    /// Marks a service as belonging to a scope value, e.g. <c>[ServiceScope("Platform", "Android")]</c>.
    /// A wrapper on which <see cref="Wrapper.ExcludeServiceScope"/> excluded that scope value does not
    /// register the service.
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

    /// <summary>
    /// The priority a service is registered with when its assembly is scanned (default 0). Of two
    /// services for the same type, the higher priority wins.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServicePriorityAttribute : Attribute
    {
        public ServicePriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }
}
