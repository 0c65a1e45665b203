/*
 * Wraps a reflected constructor for the base class's matching and invocation, and keeps one
 * wrapper per constructor in a static immutable dictionary. Get builds a string key from the
 * constructor and returns the stored wrapper if present; otherwise it creates one, and the base
 * constructor first calls _addInstance, which stores the new wrapper under that same key.
 * Parameters are read from the ConstructorInfo via _initializeParameters during base construction.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Reflection;

namespace ALVITIA.Expressions.Reflection {
	public sealed class ExpressionReflectionConstructor : ExpressionReflectionBaseMethod {
		// MARK: Instance properties and methods.
			private ConstructorInfo _constructor_info {
				get {
					return (ConstructorInfo)_member_info;
				}
			}
			/// <summary>
			/// Reporting static makes the base Match accept only Static targets, so a constructor
			/// is never matched against an instance.
			/// </summary>
			protected override bool _is_static_effective { get { return true; } }

			private ExpressionReflectionConstructor(ExpressionReflectionType parent, Type final_type, ConstructorInfo constructor_info)
					: base(parent, final_type, constructor_info) { }

			protected override void _initializeParameters(out ImmutableArray<ExpressionReflectionParameter> out_parameters) {
				out_parameters = _constructor_info.GetParameters().Select(p => ExpressionReflectionParameter.Get(p)).ToImmutableArray();
			}

			protected override void _addInstance(Type final_type, MemberInfo constructor_info) {
				// Runs inside the base constructor; SetItem replaces any wrapper already stored
				// under the key.
				_instances = _instances.SetItem(_getInstanceKey(final_type, (ConstructorInfo)constructor_info), this);
			}

			/// <summary>
			/// Parts are joined with '-': static flag, name, declaring type, attributes, then each
			/// parameter type, so a non-static constructor taking one int gives
			/// 0-.ctor-&lt;type&gt;-&lt;attributes&gt;-System.Int32--.
			/// </summary>
			private static string _getInstanceKey(Type final_type, ConstructorInfo constructor_info) {
				StringBuilder key_builder = new StringBuilder();
				key_builder.Append(constructor_info.IsStatic ? 1 : 0);
				key_builder.Append('-');
				key_builder.Append(constructor_info.Name);
				key_builder.Append('-');
				key_builder.Append(constructor_info.DeclaringType?.FullName);
				key_builder.Append('-');
				key_builder.Append(constructor_info.Attributes);
				key_builder.Append('-');
				foreach (ParameterInfo parameter in constructor_info.GetParameters()) {
					// FullName is null for a generic type parameter, so ToString is used instead.
					key_builder.Append(parameter.ParameterType?.FullName ?? parameter.ParameterType?.ToString());
					key_builder.Append('-');
				}
				key_builder.Append('-');
				return key_builder.ToString();
			}

			public static ExpressionReflectionConstructor? Get(ExpressionReflectionType parent, Type final_type, ConstructorInfo constructor_info) {
				if (parent == null || final_type == null || constructor_info == null || constructor_info.Name == null) {
					return null;
				}

				if (_instances.TryGetValue(_getInstanceKey(final_type, constructor_info), out ExpressionReflectionConstructor existing)) {
					return existing;
				}

				return new ExpressionReflectionConstructor(parent, final_type, constructor_info);
			}

			public override string ToString() {
				StringBuilder sb = new StringBuilder();
				sb.Append(_name);
				sb.Append(" (");
				string p_delim = "";
				foreach (ExpressionReflectionParameter p in _parameters) {
					sb.Append(p_delim);
					sb.Append(p);
					p_delim = ", ";
				}
				sb.Append(");");
				sb.Append("  /* ");
				sb.Append(_member_info.DeclaringType.FullName);
				sb.Append(" */");
				return sb.ToString();
			}

		// MARK: Static properties and methods.
			private static ImmutableDictionary<string, ExpressionReflectionConstructor> _instances = ImmutableDictionary<string, ExpressionReflectionConstructor>.Empty;
	}
}
