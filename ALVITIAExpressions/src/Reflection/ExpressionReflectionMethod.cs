/*
 * Wraps a MethodInfo for the expression engine and keeps one wrapper per method in a static
 * immutable cache. Get builds a string key from the method's signature and returns the cached
 * wrapper if present; otherwise it constructs a new one. _addInstance stores a wrapper under that
 * same key. The constructor captures the return type, the wrapper of the base definition, and the
 * generic arguments, which ToString uses to render a C#-like signature.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ALVITIA.Expressions.Reflection
{
	/// <summary>
	/// Pairs one candidate method with its Score and a Func that performs the call when invoked.
	/// </summary>
	internal sealed class ExpressionReflectionInvokableMethod
	{
		public ExpressionReflectionBaseMethod Method;
		public long Score;
		public Func<object> InvokeFunc;
	}

	public sealed class ExpressionReflectionMethod :
		ExpressionReflectionBaseMethod
	{
		readonly ExpressionReflectionType _return_type;
		readonly ExpressionReflectionMethod _base_method;
		readonly bool _is_static;
		readonly bool _is_generic_definition;
		readonly ImmutableArray<ExpressionReflectionType> _generic_type_parameters;

		/// <summary>
		/// Reads the member stored by the base class as a MethodInfo.
		/// </summary>
		MethodInfo _method_info => (MethodInfo) (object) _member_info;

		protected override bool _is_static_effective => _is_static;

		ExpressionReflectionMethod(ExpressionReflectionType parent, Type final_type, MethodInfo method_info) : base (parent, final_type, method_info)
		{
			_return_type = ExpressionReflectionType.Get(method_info?.ReturnType);
			// For a method that overrides nothing, GetBaseDefinition returns the method itself, so
			// this refers to a wrapper for the same MethodInfo.
			_base_method = Get(parent, final_type, method_info?.GetBaseDefinition());
			_is_static = method_info.IsStatic;
			_is_generic_definition = method_info.IsGenericMethodDefinition;
			_generic_type_parameters = method_info.GetGenericArguments().Select(t => ExpressionReflectionType.Get(t)).ToImmutableArray();
		}

		protected override void _initializeParameters(out ImmutableArray<ExpressionReflectionParameter> out_parameters)
		{
			out_parameters = _method_info.GetParameters().Select(p => ExpressionReflectionParameter.Get(p)).ToImmutableArray();
		}

		protected override void _addInstance (Type final_type, MemberInfo member_info)
		{
			_instances = _instances.SetItem(_getInstanceKey(final_type, (MethodInfo) (object) member_info), this);
		}

		/// <summary>
		/// The key is built from the method alone and final_type does not enter it, so one
		/// MethodInfo maps to one cached wrapper whatever final type it was reached through.
		/// </summary>
		private static string _getInstanceKey(Type final_type, MethodInfo method_info)
		{
			var sb = new StringBuilder();
			sb.Append(method_info.IsStatic ? 1 : 0);
			sb.Append(method_info.ReturnType?.FullName);
			sb.Append('-');
			sb.Append(method_info.Name);
			sb.Append('-');
			sb.Append(method_info.DeclaringType?.FullName);
			sb.Append('-');
			sb.Append(method_info.Attributes);
			sb.Append('-');
			// For a constructed generic method these are the actual type arguments, so each
			// instantiation gets its own key.
			sb.Append(string.Join(",", method_info.GetGenericArguments().Select(t => t.ToString())));
			sb.Append('-');
			foreach (var pi in method_info.GetParameters())
			{
				// Parameter types are part of the key so that overloads sharing a name stay apart;
				// FullName is null for open generic parameters, so those types fall back to their
				// ToString form.
				sb.Append(pi.ParameterType?.FullName ?? pi.ParameterType?.ToString());
				sb.Append('-');
			}
			sb.Append('-');
			return sb.ToString();
		}

		/// <summary>
		/// Replaced as a whole on each addition, so readers always see a complete dictionary.
		/// </summary>
		private static ImmutableDictionary<string, ExpressionReflectionMethod> _instances = ImmutableDictionary<string, ExpressionReflectionMethod>.Empty;

		public static ExpressionReflectionMethod Get(ExpressionReflectionType parent, Type final_type, MethodInfo method_info)
		{
			// A null input gives a null result instead of throwing.
			if (parent == null || final_type == null || method_info == null || method_info.Name == null)
				return null;

			ExpressionReflectionMethod r;
			if (_instances.TryGetValue(_getInstanceKey(final_type, method_info), out r))
				return r;

			return new ExpressionReflectionMethod(parent, final_type, method_info);
		}

		public ExpressionReflectionType MethodReturnType => _return_type;

		public ExpressionReflectionMethod MethodOverriddenBase => _base_method;

		public bool IsStatic => _is_static;

		public override string ToString()
		{
			var sb = new StringBuilder();
			if (_is_static) sb.Append("static ");
			// The method is marked as an override when its base definition is declared on a
			// different type than the method itself.
			if (_method_info.GetBaseDefinition().DeclaringType != _method_info.DeclaringType) sb.Append("override ");
			sb.Append(_return_type?.TypePreferredName);
			sb.Append(" ");
			sb.Append(_name);
			if (_generic_type_parameters.Length > 0)
			{
				sb.Append("<");
				var sep = "";
				foreach (var pt in _generic_type_parameters)
				{
					sb.Append(sep);
					sb.Append(pt.TypePreferredName);
					sep = ",";
				}
				sb.Append(">");
			}
			sb.Append(" (");
			if (_parameters.Length > 0)
			{
				var sep = "";
				foreach (var parameter in _parameters)
				{
					sb.Append(sep);
					sb.Append(parameter);
					sep = ", ";
				}
			}

			// The declaring type is appended in a trailing comment so that methods with the same
			// signature on different types stay distinguishable.
			sb.Append(");");
			sb.Append("  /* ");
			sb.Append(_method_info.DeclaringType.FullName);
			sb.Append(" */");
			return sb.ToString();
		}
	}
}
