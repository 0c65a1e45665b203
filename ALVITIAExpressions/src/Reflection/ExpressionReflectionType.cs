using ALVITIA.Expressions.i18n;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ALVITIA.Expressions.Reflection
{
    /// <summary>
    /// Represents a type in an expression.
    /// </summary>
    public sealed class ExpressionReflectionType
    {
        // INSTANCE

        private readonly Type _type;
        private readonly Static _static;
        private readonly Identifier _namespace;
        private readonly Identifier _name;
        private readonly Identifier _preferred_name_special;
        private readonly bool _is_generic_type_definition;
        private readonly bool _is_generic_type_constructed;
        private readonly ImmutableArray<ExpressionReflectionType> _generic_type_parameters;
        private readonly ImmutableArray<ExpressionReflectionMethod> _methods;
        private readonly ImmutableArray<ExpressionReflectionConstructor> _constructors;

        private ExpressionReflectionType(Type type)
        {
            _type = type;
            _static = new Static(this);
            // Cached before generic arguments and methods are resolved, so a type that refers back
            // to itself, through a generic argument or a method signature, finds this instance
            // instead of constructing another.
            _instances = _instances.SetItem(_getInstanceKey(type), this);
            _namespace = (Identifier)ParsedTypeName.FormatNamespaceSeparator(type.Namespace);
            // Strips the generic arity suffix: "Func`2" becomes "Func". A backtick at position 0
            // is kept.
            var n = type.Name.IndexOf('`');
            _name = (Identifier)(n > 0 ? type.Name.Substring(0, n) : type.Name);
            // Empty when the type is not a built-in alias; _getPreferredName relies on a zero
            // length for that case.
            _preferred_name_special = (Identifier)ExpressionReflection.BuiltinTypes.FirstOrDefault(t => t.Value == type).Key;
            _is_generic_type_definition = type.IsGenericTypeDefinition;
            _is_generic_type_constructed = type.IsConstructedGenericType;
            // Only constructed types have arguments here; an open definition gets an empty list,
            // so its preferred name has no angle brackets.
            _generic_type_parameters = type.GenericTypeArguments.Select(t => Get(t)).ToImmutableArray();
            _methods = _findMethods(type);
            _constructors = _findConstructors(type);
        }

        /// <summary>
        /// Generic parameters have no FullName, so their key is their name plus the key of their
        /// base type.
        /// </summary>
        private static string _getInstanceKey(Type type)
        {
            if (type?.IsGenericParameter == true)
            {
                return "generic " + type.Name + " from " + _getInstanceKey(type.BaseType);
            }
            else
            {
                return type?.FullName ?? string.Empty;
            }
        }

        private static ImmutableDictionary<string, ExpressionReflectionType> _instances = ImmutableDictionary<string, ExpressionReflectionType>.Empty;

        /// <summary>
        /// Gets <see cref="ExpressionReflectionType"/> for the specified type, or null if the type is notsupported.
        /// </summary>
        public static ExpressionReflectionType Get(Type type)
        {
            if (type == null)
                return null;

            // Generic parameters are always built anew and never looked up, though the constructor
            // still adds them to the cache.
            if (type.IsGenericParameter)
                return new ExpressionReflectionType(type);

            // Types without a FullName are rejected, such as open types built from generic
            // parameters.
            if (type == null || type.FullName == null)
                return null;

            if (_instances.TryGetValue(_getInstanceKey(type), out var found))
                return found;

            return new ExpressionReflectionType(type);
        }

        /// <summary>
        /// Returns the underlying .NET type.
        /// </summary>
        public Type Type => _type;

        /// <summary>
        /// Provides methods for accessing static members of the underlying .NET type.
        /// </summary>
        public Static Static => _static;

        /// <summary>
        /// The name for this type in an expression, excluding the namespace (e.g. "Expression").
        /// </summary>
        public Identifier TypeName => _name;

        /// <summary>
        /// The namespace name for this type in an expression (e.g. "ALVITIA::Expressions::Reflection").
        /// </summary>
        public Identifier TypeNamespace => _namespace;

        /// <summary>
        /// Gets the name for this type as it may appear in an expression (e.g. "int", "int[]",
        /// "ALVITIA::Expressions::Reflection::Expression&lt;Foo,Bar&gt;", ".NETFramework::System::Func&lt;Int, String&gt;").
        /// </summary>
        public Identifier TypePreferredName => _getPreferredName();

        /// <summary>
        /// Gets a value indicating if this is the "open" type definition for a generic type.
        /// </summary>
        public bool IsGenericTypeDefinition => _is_generic_type_definition;

        /// <summary>
        /// Gets a value indicating if this is the a generic type constructed from a "generic type definition".
        /// </summary>
        public bool IsGenericTypeConstructed => _is_generic_type_constructed;

        /// <summary>
        /// Gets a list of the generic type parameters to this type.
        /// </summary>
        public ImmutableArray<ExpressionReflectionType> GenericTypeParameters => _generic_type_parameters;

        /// <summary>
        /// Gets a list of all methods in the current context for this type.
        /// </summary>
        public ImmutableArray<ExpressionReflectionMethod> GetMethods() => _methods;

        /// <summary>
        /// Gets a list of all of the methods in the current context for this type with the specified name.
        /// </summary>
        public ImmutableArray<ExpressionReflectionMethod> GetMethods(Identifier method_name)
        {
            var name = method_name.Value;
            return _methods.Where(m => m.MethodName.Value == name).ToImmutableArray();
        }

        /// <summary>
        /// Gets a list of all constructors in the current contexct for this type.
        /// </summary>
        public ImmutableArray<ExpressionReflectionConstructor> GetConstructors() => _constructors;

        // Gets the name for this type as it may appear in an expression (e.g. "int", "int[]",
        // "ALVITIA::Expressions::Reflection::Expression<Foo,Bar>", ".NETFramework::System::Func<Int, String>").
        private Identifier _getPreferredName()
        {
            // Built-in aliases take precedence over the namespace-qualified form.
            if (_preferred_name_special.Length > 0)
                return _preferred_name_special;
            var sb = new StringBuilder();
            if (_namespace.Length > 0)
            {
                sb.Append(_namespace);
                sb.Append("::");
            }
            sb.Append(_name);
            // Example: Func<int,string> yields "System::Func<int,string>", using aliases for the
            // arguments and no space after the comma.
            if (_generic_type_parameters.Length > 0)
            {
                sb.Append("<");
                var c = "";
                foreach (var t in _generic_type_parameters)
                {
                    sb.Append(c);
                    // Get can return null for an argument, which then adds nothing between the
                    // separators.
                    sb.Append(t?._getPreferredName());
                    c = ",";
                }
                sb.Append(">");
            }
            return (Identifier)sb.ToString();
        }

        // Searches through the inheritance hierarchies for all methods on the type.
        private ImmutableArray<ExpressionReflectionMethod> _findMethods(Type type)
        {
            // Get all methods in the inheritance hierarchy.
            var _decorated_methods = new List<ExpressionReflectionMethod>();
            var r_flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            // Walks the type and its bases; the order decides which entry survives the checks
            // below, and the first one seen wins.
            foreach (var base_type in ExpressionReflectionHelpers._BaseTypes.SelfAndBaseTypes(type))
            {
                // Property accessors are added alongside ordinary methods; accessors a property
                // lacks come back null and are filtered out.
                var all_methods = base_type.GetMethods(r_flags).Concat(base_type.GetProperties().Select(p => p.GetGetMethod()))
                                                    .Concat(base_type.GetProperties().Select(p => p.GetSetMethod()))
                                                    .Where(m => m != null);
                foreach (var method_info in all_methods)
                {
                    var method = ExpressionReflectionMethod.Get(this, type, method_info);
                    if (_decorated_methods.Contains(method))
                        continue;
                    // A method overriding the same base as one already kept is skipped, so each
                    // virtual slot appears once.
                    var has_lower_method = method.MethodOverriddenBase != null && _decorated_methods.Any(m => m.MethodOverriddenBase == method.MethodOverriddenBase);
                    if (has_lower_method)
                        continue;
                    // A base method that an already kept override points to is dropped, so only
                    // the most derived version is listed.
                    var has_base_method = method.MethodOverriddenBase == null && _decorated_methods.Any(m => m.MethodOverriddenBase == method);
                    if (has_base_method)
                        continue;
                    _decorated_methods.Add(method);
                }
            }

            // Return all methods in the standard format.
            return _decorated_methods.OrderBy(m => m.MethodName).ToImmutableArray();
        }

        /// <summary>
        /// Only public constructors are listed, because GetConstructors is called without flags.
        /// </summary>
        private ImmutableArray<ExpressionReflectionConstructor> _findConstructors(Type type)
        {
            // Get all public constructors of the type.
            var _decorated_methods = new List<ExpressionReflectionConstructor>();
            foreach (var constructor in type.GetConstructors())
            {
                var method = ExpressionReflectionConstructor.Get(this, type, constructor);
                _decorated_methods.Add(method);
            }
            return _decorated_methods.OrderBy(m => m.MethodName).ToImmutableArray();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ");
            sb.Append(_getPreferredName());
            sb.Append("\n{\n");
            foreach (var method in _methods)
            {
                sb.Append("    ");
                sb.Append(method);
                sb.Append("\n");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Attempts to match a call to a method with a specified name and parameter list to a method in this type,
        /// using a given object context.
        /// </summary>
        internal ExpressionReflectionInvokableMethod FindMethod(IExpressionContext context, object method_obj, Identifier method_name, ImmutableArray<object> method_parameters)
        {
            context.AddLog(LogLevel.DEBUG, 2u, () => "FindMethod: method_obj = " + ExpressionHelper.FormatForDebugOutput(method_obj, DebugOutputFormatStyle.DEFAULT) + ", method_name = " + method_name.Value + ", method_parameters = " + method_parameters.Select((v, k) => k.ToString() + " => " + (v?.ToString())).Join("; "));

            // Get all of the matching methods by the method name.
            IReadOnlyList<ExpressionReflectionBaseMethod> methods_matching_name;
            // The name "constructor" is reserved and selects the constructor list instead of
            // methods.
            if (method_name == "constructor") methods_matching_name = _constructors;
            else methods_matching_name = _methods.Where(m => m.MethodName == method_name).ToImmutableArray();

            context.AddLog(LogLevel.DEBUG, 2u, () => "Methods with matching name: \n" + methods_matching_name.Join(" \n"));

            // Find the ones that also match the parameter list.
            var methods_matching_signature = new List<ExpressionReflectionInvokableMethod>();
            foreach (var method in methods_matching_name)
            {
                // Match decides applicability and gives a score; only applicable overloads are
                // kept.
                if (method.Match(context, method_obj, method_parameters, out var score, out var invoke_func))
                {
                    var invokable_method = new ExpressionReflectionInvokableMethod()
                    {
                        Method = method,
                        InvokeFunc = invoke_func,
                        Score = score,
                    };
                    methods_matching_signature.Add(invokable_method);
                }
            }
            // Highest score first; OrderByDescending is stable, so on a tie the earlier one in the
            // sorted list wins.
            methods_matching_signature = methods_matching_signature.OrderByDescending(invokable_method => invokable_method.Score).ToList();
            context.AddLog(LogLevel.DEBUG, 2u, () => "Methods with matching signature: \n" + methods_matching_signature.Select(invokable_method => string.Format("score {0}: {1}", invokable_method.Score, invokable_method.Method)).Join(" \n"));

            // Return the first item in the list, if any.
            return methods_matching_signature?.FirstOrDefault();
        }
    }
}
