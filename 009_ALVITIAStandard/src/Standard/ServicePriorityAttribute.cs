namespace ALVITIA.Standard
{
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
