using ALVITIA.Expressions.i18n;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ALVITIA.Expressions.Reflection
{
    /// <summary>
    /// Represents a method paramer available on an <see cref="ExpressionReflectionType"/>.
    /// </summary>
    public sealed class ExpressionReflectionParameter
    {
        // INSTANCE

        private readonly Identifier _parameter_name;
        private readonly ExpressionReflectionType _parameter_type;
        private readonly bool _is_optional;
        private readonly bool _is_ref;
        private readonly bool _is_out;
        private readonly bool _has_default_value;
        private readonly object _default_value;

        /// <summary>
        /// Registers itself in the cache before resolving the parameter type, so the cache holds
        /// this instance even if the type lookup below recurses back into parameter lookups.
        /// </summary>
        private ExpressionReflectionParameter(ParameterInfo parameter_info)
        {
            _instances = _instances.SetItem(_getInstanceKey(parameter_info), this);
            _parameter_name = (Identifier)parameter_info.Name;
            // By-ref parameters report their element type, so "ref int x" is typed as int; a type
            // that Get rejects (null FullName) falls back to object.
            _parameter_type = !parameter_info.ParameterType.IsByRef ? ExpressionReflectionType.Get(parameter_info.ParameterType) ?? ExpressionReflectionType.Get(typeof(object)) : ExpressionReflectionType.Get(parameter_info.ParameterType.GetElementType()) ?? ExpressionReflectionType.Get(typeof(object));
            _is_optional = parameter_info.IsOptional;
            // Ref and out are both by-ref; IsOut decides which of the two flags is set, so at most
            // one is ever true.
            _is_ref = parameter_info.ParameterType.IsByRef && !parameter_info.IsOut;
            _is_out = parameter_info.ParameterType.IsByRef && parameter_info.IsOut;
            _has_default_value = parameter_info.HasDefaultValue;
            // RawDefaultValue is read only when a default exists, keeping DefaultValue null for
            // parameters without one.
            _default_value = parameter_info.HasDefaultValue ? parameter_info.RawDefaultValue : null;
        }

        /// <summary>
        /// Builds the cache key from every property the constructor reads, so two parameters share
        /// an instance only when all of them agree. Example:
        /// "count-System.Int32-True-False-False-True-0".
        /// </summary>
        private static string _getInstanceKey(ParameterInfo parameter_info)
        {
            var sb = new StringBuilder();
            sb.Append(parameter_info.Name);
            sb.Append('-');
            sb.Append(parameter_info.ParameterType.FullName);
            sb.Append('-');
            sb.Append(parameter_info.IsOptional);
            sb.Append('-');
            sb.Append(parameter_info.ParameterType.IsByRef);
            sb.Append('-');
            sb.Append(parameter_info.IsOut);
            sb.Append('-');
            sb.Append(parameter_info.HasDefaultValue);
            sb.Append('-');
            // Appending null adds nothing, so a parameter without a default ends the key with
            // "False-".
            sb.Append(parameter_info.HasDefaultValue ? parameter_info.RawDefaultValue : null);
            return sb.ToString();
        }

        /// <summary>
        /// Replaced as a whole on each add rather than mutated, so readers always see a complete
        /// dictionary.
        /// </summary>
        private static ImmutableDictionary<string, ExpressionReflectionParameter> _instances = ImmutableDictionary<string, ExpressionReflectionParameter>.Empty;

        /// <summary>
        /// Gets the <see cref="ExpressionReflectionParameter"/> that represents the specified parameter type.
        /// </summary>
        public static ExpressionReflectionParameter Get(ParameterInfo parameter_info)
        {
            // A null ParameterInfo gives null instead of an exception.
            if (parameter_info == null)
                return null;

            if (_instances.TryGetValue(_getInstanceKey(parameter_info), out var found))
                return found;

            // The constructor stores the new instance in the cache itself.
            return new ExpressionReflectionParameter(parameter_info);
        }

        /// <summary>
        /// The name of the method parameter.
        /// </summary>
        public Identifier ParameterName => _parameter_name;

        /// <summary>
        /// The type of the method parameter.
        /// </summary>
        public ExpressionReflectionType ParameterType => _parameter_type;

        /// <summary>
        /// Gets a value that indicates whether the parameter is an optional parameter.
        /// </summary>
        public bool IsOptional => _is_optional;

        /// <summary>
        /// Gets a value that indicates whether the parameter has a default value.
        /// </summary>
        public bool HasDefaultValue => _has_default_value;

        /// <summary>
        /// Gets a value that indicates the default value for the parameter.
        /// </summary>
        public object DefaultValue => _default_value;

        /// <summary>
        /// Renders in the expression notation, e.g. "ref int count" or "out System::String name".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (_is_ref)
                sb.Append("ref ");
            if (_is_out)
                sb.Append("out ");
            sb.Append(_parameter_type.TypePreferredName);
            sb.Append(" ");
            sb.Append(_parameter_name.Value);
            return sb.ToString();
        }
    }
}
