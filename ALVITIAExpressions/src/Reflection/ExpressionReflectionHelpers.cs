/*
 * Converts argument values to parameter types, tests and performs casts, supplies default values,
 * resolves type names and walks base types for the expression engine. TryCast tries a fixed
 * sequence of conversion paths for one value and returns the chosen conversion as a Func, together
 * with an accuracy cost. It relies on _CanCast to test castability, on _Cast to perform casts, and
 * on _DefaultValues for the null, out-parameter and failure cases. Most conversion work waits
 * until the Func is called, but paths that go through a string form convert the source eagerly.
 * _FindTypes holds a static per-assembly type map that it rebuilds whenever the number of
 * registered assemblies changes.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using ALVITIA;
using ALVITIA.Standard;

namespace ALVITIA.Expressions.Reflection
{
	internal static class ExpressionReflectionHelpers
	{
		public static class _ParameterMatching
		{
			/// <summary>
			/// Takes the first path that applies, in order: null or out parameter, same type,
			/// string, object, primitive source, primitive destination, direct cast, then the two
			/// cast-via-primitive detours. Each string hop adds to out_accuracy_loss. Every path
			/// leaves out_performance_loss at 0, and the kind and error come from the innermost
			/// call.
			/// </summary>
			public static bool TryCast (
				object value,
				Type destination_type,
				out Func<object> out_cast,
				out long out_accuracy_loss,
				out long out_performance_loss,
				out ConversionKind out_conversion_kind,
				out string out_error
			) {
				if (value == null)
				{
					out_cast = () => _DefaultValues.GetDefault(destination_type);
					out_accuracy_loss = 0L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.DEFAULT_VALUE;
					out_error = null;
					return true;
				}
				// A ref argument is judged by the value it carries.
				if (value is RefParameter svalue)
				{
					return TryCast (svalue.Value, destination_type, out out_cast, out out_accuracy_loss, out out_performance_loss, out out_conversion_kind, out out_error);
				}
				// An out argument carries no input, so only the destination's default is needed.
				if (value is OutParameter)
				{
					out_cast = () => _DefaultValues.GetDefault(destination_type);
					out_accuracy_loss = 0L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.DEFAULT_VALUE;
					out_error = null;
					return true;
				}

				var source_type = value.GetType();

				// This runs before the string and object checks, so a string passed to a string
				// parameter is an identity match with kind NONE.
				if (source_type == destination_type)
				{
					out_cast = () => value;
					out_accuracy_loss = 0L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.NONE;
					out_error = null;
					return true;
				}

				if (destination_type == typeof (string))
				{
					out_cast = () => ExpressionHelper.ToString(value);
					out_accuracy_loss = 0L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.VALUE_CHANGED;
					out_error = null;
					return true;
				}

				// Object accepts anything but costs 100, far more than the 5 or 10 a string hop
				// adds.
				if (destination_type == typeof (object))
				{
					out_cast = () => value;
					out_accuracy_loss = 100L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.NONE;
					out_error = null;
					return true;
				}

				// Example: int 5 to double. The value becomes "5" and is retried. The retry takes
				// the primitive-destination path, which adds 5, and then the identity path. The
				// outer call adds 5 more, for a total loss of 10.
				if (source_type != typeof (string) && _is_primitive (source_type))
				{
					var r = TryCast (PrimitiveConverter.ToString(value), destination_type, out out_cast, out out_accuracy_loss, out out_performance_loss, out out_conversion_kind, out out_error);
					out_accuracy_loss += 5L; // Lose 5 rolls to convert a primitive to a string in the first place
					return r;
				}

				// The value here is a string or a non-primitive, because primitive sources were
				// handled above. It is first rendered to a string and then parsed into the
				// destination when out_cast runs.
				if (destination_type != typeof (string) && _is_primitive (destination_type))
				{
					Func<object> out_cast_temp;
					var r = TryCast (value, typeof (string), out out_cast_temp, out out_accuracy_loss, out out_performance_loss, out out_conversion_kind, out out_error);
					out_cast = () => PrimitiveConverter.FromString(destination_type, (string) out_cast_temp());
					out_accuracy_loss += 5L; // Lose 5 rolls to convert a primitive to a string in the first place
					return r;
				}

				// This is reached only when the destination is neither string, object nor
				// primitive.
				if (_CanCast.CanCast (source_type, destination_type))
				{
					out_cast = () => _Cast.Cast(value, destination_type);
					out_accuracy_loss = 0L;
					out_performance_loss = 0L;
					out_conversion_kind = ConversionKind.VALUE_CHANGED;
					out_error = null;
					return true;
				}

				{
					Type temp_source_type;
					// A non-primitive source that casts to a primitive type is cast right away to
					// the first such type in _types_primitive order. Its string form is then
					// retried.
					if (source_type != typeof (string) && _CanCast.CanCast (source_type, _types_primitive, out temp_source_type))
					{
						var r = TryCast (PrimitiveConverter.ToString(_Cast.Cast(value, temp_source_type)), destination_type, out out_cast, out out_accuracy_loss, out out_performance_loss, out out_conversion_kind, out out_error);
						out_accuracy_loss += 10L; // Lose 10 rolls to convert from one primitive to another
						return r;
					}
				}

				{
					Type temp_destination_type;
					// This mirrors the block above for destinations reachable by a cast from some
					// primitive. The value goes to a string, is parsed as that primitive, then
					// cast.
					if (destination_type != typeof (string) && _CanCast.CanCast (_types_primitive, destination_type, out temp_destination_type))
					{
						Func<object> out_cast_temp;
						var r = TryCast (value, typeof (string), out out_cast_temp, out out_accuracy_loss, out out_performance_loss, out out_conversion_kind, out out_error);
						out_cast = () => _Cast.Cast(PrimitiveConverter.FromString(temp_destination_type, (string) out_cast_temp()), destination_type);
						out_accuracy_loss += 10L; // Lose 10 rolls to convert from one primitive to another
						return r;
					}
				}

				// Even on failure a default-producing out_cast is returned, so out_cast is never
				// left null.
				out_cast = () => _DefaultValues.GetDefault(destination_type);
				out_accuracy_loss = 0L;
				out_performance_loss = 0L;
				out_conversion_kind = ConversionKind.FAILURE;
				out_error = "Cannot cast from " + source_type.FullName + " to " + destination_type.FullName;
				return false;
			}

			/// <summary>
			/// Enums count as primitive, so they take the string paths above.
			/// </summary>
			private static bool _is_primitive (Type type) {
				if (type.IsEnum) return true;
				if (_types_primitive.Contains (type)) return true;
				return false;
			}
			/// <summary>
			/// The order matters, because the array-scanning CanCast overloads pick the first type
			/// that matches. String is included, which is why TryCast excludes string explicitly
			/// before its _is_primitive checks.
			/// </summary>
			private static ImmutableArray<Type> _types_primitive = ImmutableArray.ToImmutableArray (new Type[] {
				typeof (string),
				typeof (UnixTimestamp),
				typeof (double),
				typeof (float),
				typeof (long),
				typeof (ulong),
				typeof (int),
				typeof (uint),
				typeof (short),
				typeof (ushort),
				typeof (sbyte),
				typeof (byte),
				typeof (char)
			});
		}

		internal static class _CanCast {
			/// <summary>
			/// Keyed by source type; the value lists the types reachable by an implicit numeric
			/// widening.
			/// </summary>
			private static readonly ImmutableDictionary<Type, ImmutableArray<Type>> ImplicitNumericConversions;

			/// <summary>
			/// Returns the first destination in array order that source_type casts to, or null.
			/// </summary>
			public static bool CanCast (Type source_type, ImmutableArray<Type> destination_types, out Type out_destination_type) {
				foreach (var destination_type in destination_types) {
					if (CanCast (source_type, destination_type)) {
						out_destination_type = destination_type;
						return true;
					}
				}
				out_destination_type = null;
				return false;
			}

			public static bool CanCast (ImmutableArray<Type> source_types, Type destination_type, out Type out_source_type) {
				foreach (var source_type in source_types) {
					if (CanCast (source_type, destination_type)) {
						out_source_type = source_type;
						return true;
					}
				}
				out_source_type = null;
				return false;
			}

			/// <summary>
			/// The IsAssignableFrom call is true when source_type derives from or implements
			/// destination_type.
			/// </summary>
			public static bool CanCast (Type source_type, Type destination_type) {
				if (destination_type.IsAssignableFrom (source_type)) {
					return true;
				}
				// C# lets conversion operators live on either type, so both are searched.
				if (HasImplicitConversion(source_type, source_type, destination_type) || HasImplicitConversion(destination_type, source_type, destination_type)) {
					return true;
				}

				ImmutableArray<Type> numTypes;
				// Example: int to long is found here; long to int is not listed.
				if (ImplicitNumericConversions.TryGetValue(source_type, out numTypes) && numTypes.Contains(destination_type))
				{
					return true;
				}

				// Example: int to an enum whose underlying type is int succeeds through the
				// assignability check on the recursion.
				if (destination_type.IsEnum) {
					return CanCast (source_type, Enum.GetUnderlyingType (destination_type));
				}

				// Example: short to long? tests short to long, which the numeric table allows.
				if (Nullable.GetUnderlyingType (destination_type) != null) {
					return CanCast (source_type, Nullable.GetUnderlyingType (destination_type));
				}

				// User-defined explicit operators also count, so narrowing conversions pass this
				// test.
				if (HasExplicitConversion(source_type, source_type, destination_type) || HasExplicitConversion(destination_type, source_type, destination_type)) {
					return true;
				}

				return false;
			}

			/// <summary>
			/// Only an operator whose first parameter type equals baseType and whose return type
			/// equals targetType exactly is counted. An operator taking a base class of the source
			/// is not.
			/// </summary>
			private static bool HasImplicitConversion(Type definedOn, Type baseType, Type targetType)
			{
				return definedOn.GetMethods(BindingFlags.Public | BindingFlags.Static)
					.Where(mi => mi.Name == "op_Implicit" && mi.ReturnType == targetType)
					.Any(mi =>
					{
						var pi = mi.GetParameters().FirstOrDefault();
						return pi != null && pi.ParameterType == baseType;
					});
			}

			private static bool HasExplicitConversion(Type definedOn, Type baseType, Type targetType)
			{
				return definedOn.GetMethods(BindingFlags.Public | BindingFlags.Static)
					.Where(mi => mi.Name == "op_Explicit" && mi.ReturnType == targetType)
					.Any(mi =>
					{
						var pi = mi.GetParameters().FirstOrDefault();
						return pi != null && pi.ParameterType == baseType;
					});
			}

			/// <summary>
			/// Identity entries are left out because the IsAssignableFrom check covers them.
			/// Decimal has no entry.
			/// </summary>
			static _CanCast()
			{
				var dict = new Dictionary<Type, Type[]>();

				// Source: http://msdn.microsoft.com/en-us/library/y5b434w4(v=vs.110).aspx
				dict.Add(typeof(sbyte),  new[] { typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(byte),   new[] { typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(short),  new[] { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(ushort), new[] { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(int),    new[] { typeof(long), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(uint),   new[] { typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(long),   new[] { typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(char),   new[] { typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) });
				dict.Add(typeof(float),  new[] { typeof(double) });
				dict.Add(typeof(ulong),  new[] { typeof(float), typeof(double), typeof(decimal) });
				ImplicitNumericConversions = dict.ToImmutableDictionary(tuple => tuple.Key, tuple => tuple.Value.ToImmutableArray());
			}
		}

		internal static class _Cast {
			/// <summary>
			/// Tries, in order: an exact type match, then a round trip through the string form,
			/// then a user-defined conversion operator, then a plain unboxing cast, which throws
			/// on a mismatch.
			/// </summary>
			public static object _GenericCast<T> (object o) {
				// A boxed value of exactly T, or a subtype of T, is returned as is.
				if (o is T v) {
					return v;
				}

				object converted;
				// When the string form of o parses as T, the parsed value is used even if a
				// conversion operator exists.
				if (PrimitiveConverter.FromString (typeof (T), ExpressionHelper.ToString(o), out converted)) {
					return converted;
				}

				if (o != null) {
					var op = _FindConversionOperator (o.GetType (), typeof (T));
					if (op != null) {
						return op.Invoke (null, new [] { o });
					}
				}

				// Last resort: for a null o this gives null when T is a reference type and throws
				// when T is a value type. A mismatched box throws InvalidCastException.
				return (T) o;
			}

			/// <summary>
			/// Operators on the source type are found before those on the destination type, and
			/// implicit and explicit operators are treated alike.
			/// </summary>
			private static MethodInfo _FindConversionOperator (Type source_type, Type destination_type) {
				return new [] { source_type, destination_type }
					.SelectMany (t => t.GetMethods (BindingFlags.Public | BindingFlags.Static))
					.FirstOrDefault (mi => (mi.Name == "op_Implicit" || mi.Name == "op_Explicit")
						&& mi.ReturnType == destination_type
						&& mi.GetParameters ().Length == 1
						&& mi.GetParameters ()[0].ParameterType == source_type);
			}

			/// <summary>
			/// The generic method is looked up by its name string, so renaming _GenericCast breaks
			/// this. Exceptions from the cast reach callers wrapped in TargetInvocationException.
			/// </summary>
			public static object Cast (object value, Type type) {
				var cast_method = typeof(_Cast).GetMethod ("_GenericCast", BindingFlags.Public | BindingFlags.Static);
				var generic_method = cast_method.MakeGenericMethod(new Type[]{type});
				return generic_method.Invoke (null, new [] { value });
			}
		}

		internal static class _DefaultValues {
			/// <summary>
			/// This yields null for reference types and a boxed zero value for value types, via
			/// default(T).
			/// </summary>
			public static object GetDefault (Type t) {
				var convert_method = typeof(_DefaultValues).GetMethod ("_GenericGetDefault", BindingFlags.Public | BindingFlags.Static);
				var generic_method = convert_method.MakeGenericMethod(new Type[]{t});
				return generic_method.Invoke (null, null);
			}

			public static T _GenericGetDefault<T> () {
				return default(T);
			}
		}

		internal static class _FindTypes {
			/// <summary>
			/// Holds the count of registered assemblies seen at the last scan. Starting at -1
			/// ensures the first call scans.
			/// </summary>
			private static long _is_initialized = -1;
			private static void _initialize() {
				// The map is rescanned only when the total registered count differs from the last
				// one.
				var count = Wrappers.Instances.SelectMany(w => w.GetRegisteredAssemblies()).Count();
				if (_is_initialized == count)
				{
					return;
				}
				_is_initialized = count;
				// These seed calls pull in the assemblies that define the listed framework and
				// library types, independent of any wrapper.
				_addAssembly(typeof(System.Collections.IEnumerable));
				_addAssembly(typeof(System.Linq.IGrouping<string, string>));
				_addAssembly(typeof(System.Console));
				_addAssembly(typeof(System.Reflection.Assembly));
				_addAssembly(typeof(ALVITIA.Standard.IMutex));
				foreach (var w in Wrappers.Instances)
				{
					foreach (var a in w.GetRegisteredAssemblies())
					{
						_addAssembly(a);
					}
				}
			}

			private static void _addAssembly(Type type)
			{
				_addAssembly(type.Assembly);
			}

			private static void _addAssembly(Assembly a)
			{
				// An assembly already present under its FullName is not read again, so rescans
				// only add new ones.
				if (!_assemblies.ContainsKey(a.FullName))
				{
					_assemblies[a.FullName] = (a,
						a
							.GetTypes()
							.ToDictionarySafe(t => (Identifier)ParsedTypeName.FormatNamespaceSeparator(t.FullName), t => t)
							.ToImmutableDictionary()
					);
				}
			}

			/// <summary>
			/// Keyed by assembly FullName. Each entry pairs the assembly with a map from its
			/// formatted type name to the type.
			/// </summary>
			static Dictionary<string, (Assembly Assembly, ImmutableDictionary<Identifier, Type> Types)> _assemblies = new Dictionary<string, (Assembly Assembly, ImmutableDictionary<Identifier, Type> Types)>();

			internal static ImmutableArray<Type> FindType(Identifier desired_name)
			{
				_initialize();
				{
					Type type;
					// Builtin names win outright and return exactly one type.
					if (ExpressionReflection.BuiltinTypes.TryGetValue(desired_name.Value, out type))
					{
						return ImmutableArray.ToImmutableArray(new[] { type });
					}
				}

				var parsed_desired_name = ParsedTypeName.Parse(desired_name.Value);

				var generic_type_definition_name = parsed_desired_name.GetClrGenericTypeDefinitionName();
				var found_types = new List<Type>();
				// The same name may exist in several assemblies, so every match is collected.
				foreach (var (T, t) in _assemblies.Values.SelectMany(tuple => tuple.Types))
				{
					if (T.Value == generic_type_definition_name)
					{
						found_types.Add(t);
					}
				}
				// With no exact match, any type whose key ends in "::" plus the wanted name is
				// accepted, which lets a name without a namespace match.
				if (found_types.Count == 0)
				{
					var name_suffix = "::" + generic_type_definition_name;
					foreach (var (T, t) in _assemblies.Values.SelectMany(tuple => tuple.Types))
					{
						if (T.Value.EndsWith(name_suffix))
						{
							found_types.Add(t);
						}
					}
				}

				if (parsed_desired_name.Parameters.Length > 0)
				{
					found_types = found_types
						.Select(t =>
						{
							try {
								// Each type argument resolves recursively to its first match, or
								// to object if none is found. A candidate whose arity or
								// constraints do not fit throws, is logged, and is dropped.
								return t.MakeGenericType(parsed_desired_name.Parameters.Select(pt => FindType((Identifier)pt.ToPreferredName()).FirstOrDefault() ?? typeof (object)).ToArray());
							} catch (Exception e) {
								Log.Warning(e, "FindType");
								return null;
							}
						})
						.Where(t => t != null)
						.ToList();
				}

				return found_types.ToImmutableArray();
			}
		}

		internal static class _BaseTypes {
			/// <summary>
			/// For an interface, the list holds the interface and every interface it inherits,
			/// depth-first without repeats, followed by object.
			/// </summary>
			internal static IEnumerable<Type> SelfAndBaseTypes(Type type)
			{
				if (type.IsInterface)
				{
					var types = new List<Type>();
					AddInterface(types, type);
					types.Add(typeof (object));
					return types;
				}
				return SelfAndBaseClasses(type);
			}

			/// <summary>
			/// Follows BaseType until null. Example: class B : A yields B, A, object. Implemented
			/// interfaces are not included.
			/// </summary>
			static IEnumerable<Type> SelfAndBaseClasses(Type type)
			{
				while (type != null)
				{
					yield return type;
					type = type.BaseType;
				}
			}

			static void AddInterface (List<Type> types, Type type) {
				if (!types.Contains(type))
				{
					types.Add(type);
					foreach (var it in type.GetInterfaces()) {
						AddInterface (types, it);
					}
				}
			}
		}
	}
}
