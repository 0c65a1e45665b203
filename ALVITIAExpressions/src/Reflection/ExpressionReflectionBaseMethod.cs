using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;

namespace ALVITIA.Expressions.Reflection {
	/// <summary>
	/// Base for reflected methods and constructors: holds the member, its parameters and the
	/// matching logic shared by both.
	/// </summary>
	public abstract class ExpressionReflectionBaseMethod {
		// MARK: Instance properties and methods.
			protected readonly MemberInfo _member_info;
			protected readonly ExpressionReflectionType _parent;
			protected readonly Identifier _name;
			protected readonly Type _final_type;
			protected readonly ImmutableArray<ExpressionReflectionParameter> _parameters;  // Per index: Name and Type as determined by this object.
			protected abstract bool _is_static_effective { get; }

			protected abstract void _initializeParameters(out ImmutableArray<ExpressionReflectionParameter> out_parameters);
			protected abstract void _addInstance(Type final_type, MemberInfo member_info);

			protected ExpressionReflectionBaseMethod(ExpressionReflectionType parent, Type final_type, MemberInfo member_info) {
				// Runs before the fields below are set, so an override must rely only on its
				// arguments, not on instance state.
				_addInstance(final_type, member_info);
				_member_info = member_info;
				_parent = parent;
				_name = (Identifier)member_info.Name;
				_final_type = final_type;
				// Called last so an override may read _member_info and the other fields set above.
				_initializeParameters(out _parameters);
			}

			public Identifier MethodName {
				get {
					return _name;
				}
			}

			// This code executes in two phases: First it checks, that all parameters match this method
			// (number of parameters and parameter conversion). If so, it returns a closure to be executed
			// at the appropriate time that then does the actual invocation of this method.
			internal bool Match(IExpressionContext context, object method_obj, ImmutableArray<object> method_parameters, out long score, out Func<object> out_invoke) {
				bool match = false;
				score = 0;
				if (method_obj == null) {
					out_invoke = null;
					return false;
				}

				// A Static marker calls only static-effective members; any other object calls only
				// instance members.
				if (method_obj is Static && !_is_static_effective || !(method_obj is Static) && _is_static_effective) {
					// static/non-static mismatch.
					out_invoke = null;
					return false;
				}

				if (method_parameters.Length == _parameters.Length) {
					match = true;
				} else if (method_parameters.Length < _parameters.Length) {
					// This might be a match, if all parameters from where the remaining method parameters are passed as nil are optional.
					if (_parameters.Skip(method_parameters.Length).All(p => p.IsOptional)) {
						match = true;
						// Leaving out optional arguments still matches, but ranks below an
						// overload taking exactly the given count.
						score -= 100;    // If this is the right method, the number of given parameters should match.
					}
				}

				if (!match) {
					out_invoke = null;
					return false;
				}

				// Sized to the declared parameter count, so left-out optional parameters get their
				// default value from below.
				Func<object>[] parameter_functions_for_invocation = new Func<object>[_parameters.Length];
				Action<object[]>[] retrieve_ref_parameters = new Action<object[]>[_parameters.Length];
				foreach ((ExpressionReflectionParameter parameter, int parameter_index) in _parameters.Select((v, i) => (v, i))) {
					object value;
					if (parameter_index < method_parameters.Length) {
						value = method_parameters[parameter_index];
					} else {
						value = parameter.DefaultValue;
					}
					Func<object> parameter_function;
					long accuracy_loss;
					long performance_loss;
					ConversionKind conversion_kind;
					Func<object> cast;
					string error;
					if (ExpressionReflectionHelpers._ParameterMatching.TryCast(value, parameter.ParameterType.Type, out cast, out accuracy_loss, out performance_loss, out conversion_kind, out error)) {
						context.AddLog(LogLevel.DEBUG, 2u, () =>
							$"Successfully figured out conversion of parameter {parameter_index} of type {value?.GetType().Name} to type {parameter.ParameterType.Type} with accuracy loss {accuracy_loss} and performance loss {performance_loss} (conversion {conversion_kind})."
						);
						// The conversion is deferred so each argument is evaluated only when the
						// closure runs.
						parameter_function = () => cast(); // RECURSION DESIRED!
						score -= accuracy_loss;
						score -= performance_loss;
					} else {
						context.AddLog(LogLevel.DEBUG, 1u, () =>
							$"Failed to figure out conversion of parameter {parameter_index} of type {value?.GetType().Name} to type {parameter.ParameterType.Type} with accuracy loss {accuracy_loss} and performance loss {performance_loss} (conversion {conversion_kind}). Error: {error}"
						);
						parameter_function = () => ExpressionReflectionHelpers._DefaultValues.GetDefault(parameter.ParameterType.Type);
						// A failed conversion still matches, but each one costs 1000 so overloads
						// that convert everything rank higher.
						score -= 1000; // Note: If the method doesn't want the parameter, we need to pass a correctly typed nil value instead (which could also happen if it is optional).
					}
					parameter_functions_for_invocation[parameter_index] = parameter_function;
					// Out and ref arguments get a write-back that reads the array slot after the
					// call, where reflection leaves the new value.
					if (value is OutParameter out_parameter) {
						retrieve_ref_parameters[parameter_index] = (parameters_after_invocation) => {
							context.SetVariable(out_parameter.VariableName, parameters_after_invocation[parameter_index]);
						};
					} else if (value is RefParameter ref_parameter) {
						retrieve_ref_parameters[parameter_index] = (parameters_after_invocation) => {
							context.SetVariable(ref_parameter.VariableName, parameters_after_invocation[parameter_index]);
						};
					}
				}

				// Parameters are evaluated again on each call; exceptions from the call are logged
				// and give a null result.
				out_invoke = () => {        // Returns the result of the method invocation for regular methods or the parameter value for lvalue invocation.
					object[] parameters_for_invocation = parameter_functions_for_invocation.Select(f => f()).ToArray();	// RECURSION DESIRED.
					context.AddLog(LogLevel.DEBUG, 1u, () => $"Invoke method {MethodName} on {ExpressionHelper.FormatForDebugOutput(method_obj)} with parameters: {parameters_for_invocation.Select(p => $"{ExpressionHelper.FormatForDebugOutput(p)} ({p?.GetType()})").Join("; ")}");
					object? result = null;
					try {
						if (_member_info is ConstructorInfo constructor_info) {
							result = constructor_info.Invoke(parameters_for_invocation);
						} else if (_member_info is MethodInfo method_info) {
							result = method_info.Invoke(method_obj is Static ? null : method_obj, parameters_for_invocation);
						}
					} catch (Exception ex) {
						context.AddLog(LogLevel.ERROR, 0u, () => $"Method execution failed: invoked method {MethodName} on '{ExpressionHelper.FormatForDebugOutput(method_obj)}' with parameters: {parameters_for_invocation.Select(p => $"{ExpressionHelper.FormatForDebugOutput(p)} ({ p?.GetType() })").Join("; ")}: {ex}");
					}
					// Write-backs also run when the call threw, using whatever the array then
					// holds.
					foreach (var f in retrieve_ref_parameters) {
						f?.Invoke(parameters_for_invocation);
					}
					return result;
				};

				return true;
			}

	}
}
