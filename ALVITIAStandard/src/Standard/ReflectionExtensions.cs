using System.Reflection;

namespace ALVITIA.Standard
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The instance fields (public and private) of the type and of all its base types, most
        /// derived first.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(this Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        /// <summary>
        /// The value of a field or property of the object (of the type, for static members).
        /// </summary>
        public static object GetMemberValue(this object obj, MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field:
                    return field.GetValue(obj);
                case PropertyInfo property:
                    return property.GetValue(obj);
                default:
                    throw new ArgumentException($"{member?.Name} is neither a field nor a property.", nameof(member));
            }
        }
    }
}
