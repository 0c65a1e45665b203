namespace ALVITIA.Standard
{
    /// <summary>
    /// Creates instances of a type with a parameterless constructor.
    /// </summary>
    public static class FastActivator
    {
        public static T CreateInstance<T>() where T : new() => new T();
    }
}
