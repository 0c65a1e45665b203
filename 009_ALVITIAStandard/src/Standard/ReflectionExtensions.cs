using System.Reflection;

namespace ALVITIA.Standard
{
    public static class ReflectionExtensions
    {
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
