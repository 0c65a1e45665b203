using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace ALVITIA.SQLite
{
    /// <summary>
    /// Converts between the values of model properties and the values SQLite stores (integer,
    /// real, text, blob, null). The identifier and timestamp structs are stored as the integer
    /// they convert to.
    /// </summary>
    public static class SqlValues
    {
        private static readonly Type[] _integer_types = { typeof(long), typeof(ulong), typeof(int), typeof(uint) };
        private static readonly ConcurrentDictionary<(Type, Type), MethodInfo> _operators = new ConcurrentDictionary<(Type, Type), MethodInfo>();

        /// <summary>
        /// The value to bind for a property value.
        /// </summary>
        public static object ToSql(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case string _:
                case long _:
                case int _:
                case double _:
                case byte[] _:
                    return value;
                case bool b:
                    return b ? 1L : 0L;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case DateTime d:
                    return new DateTimeOffset(d.ToUniversalTime()).ToUnixTimeSeconds();
                case IConvertible c when !(value is char):
                    return c is float || c is decimal ? c.ToDouble(CultureInfo.InvariantCulture) : (object)c.ToInt64(CultureInfo.InvariantCulture);
            }
            var type = value.GetType();
            foreach (var target in _integer_types)
            {
                var op = _findOperator(type, target);
                if (op != null)
                {
                    return Convert.ToInt64(op.Invoke(null, new[] { value }), CultureInfo.InvariantCulture);
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// The property value of type <paramref name="type"/> for a value read from SQLite.
        /// </summary>
        public static object FromSql(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(object))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            if (typeof(IConvertible).IsAssignableFrom(type) && value is IConvertible)
            {
                if (value is string s && s.Length == 0)
                {
                    return Activator.CreateInstance(type);
                }
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            // Identifier and timestamp structs: through their conversion from an integer.
            var source = value is string text && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : value;
            foreach (var from in _integer_types)
            {
                var op = _findOperator(from, type);
                if (op != null && source is IConvertible)
                {
                    return op.Invoke(null, new[] { Convert.ChangeType(source, from, CultureInfo.InvariantCulture) });
                }
            }
            throw new InvalidCastException($"Cannot convert the stored value '{value}' ({value.GetType().Name}) to {type.FullName}.");
        }

        private static MethodInfo _findOperator(Type from, Type to)
        {
            return _operators.GetOrAdd((from, to), key =>
            {
                var (f, t) = key;
                return f.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .Concat(t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit")
                        && m.ReturnType == t
                        && m.GetParameters().Length == 1
                        && m.GetParameters()[0].ParameterType == f);
            });
        }
    }
}
