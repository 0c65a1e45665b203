namespace ALVITIA.Standard
{
    public static class ScopeExtensions
    {
        /// <summary>
        /// Runs the action on the object and gives the object back, to set up a new object inside
        /// an expression.
        /// </summary>
        public static T Also<T>(this T obj, Action<T> action)
        {
            action?.Invoke(obj);
            return obj;
        }
    }
}
