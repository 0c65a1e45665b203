/*
 * Exposes .NET reflection to the expression language: each operator name picks a handler that
 * evaluates the expression's parameters, checks that the first one is a Type where needed, and
 * then looks up types, lists members, reads or writes fields and properties, calls methods, builds
 * objects or converts to enums. Member lists come from static caches keyed by wrapper and type
 * name, filled by helpers that walk the type and each of its base types in turn. Handlers that get
 * a non-Type first parameter log an error and return null. Any exception thrown by a handler is
 * caught in one place, logged, and also turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ALVITIA.Logging;
using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class NativeExpression : BaseExpression
    {
        public NativeExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        /// <summary>
        /// Returns true for every operator, so this expression always reports that it must run on
        /// the main thread.
        /// </summary>
        public override bool ForceOnMainThread
        {
            get { return true; }
        }

        // Cache things so we don't have to reflect every time
        static Cache<string, ImmutableArray<FieldInfo>> _cacheFields = Cache.Create<string, ImmutableArray<FieldInfo>>();
        /// <summary>
        /// Member caches are keyed by the type's assembly-qualified name, or its simple name when
        /// that is null, and each lookup also passes the context's wrapper.
        /// </summary>
        static Cache<string, ImmutableArray<PropertyInfo>> _cacheProperties = Cache.Create<string, ImmutableArray<PropertyInfo>>();
        static Cache<string, ImmutableArray<MethodInfo>> _cacheMethods = Cache.Create<string, ImmutableArray<MethodInfo>>();
        /// <summary>
        /// Maps a type name, as given to NATIVEFINDTYPE, to the type found by scanning the loaded
        /// assemblies.
        /// </summary>
        static Cache<string, Type> _cacheTypes = Cache.Create<string, Type>();

        // ReSharper disable once FlagArgument
        protected override async Task<object?> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;

            try
            {
                // The message is built by an async delegate, and building it evaluates every
                // parameter again to dump its value.
                await context.AddLogAsync(LogLevel.DEBUG, 1, async () => $"Native operation: {Operator} \n\n{await _getParametersInfoAsync()}");
                string? op = Operator;
                switch (op)
                {
                    // Types
                    case "NATIVETYPE":
                        return await _nativeTypeAsync(interpreter, context, expression);
                        case "NATIVETYPENAME":
                        return await _nativeTypeNameAsync(interpreter, context, expression);
                    case "NATIVEFINDTYPE":
                        return await _nativeFindTypeAsync(interpreter, context, expression);
                    
                    // Type's fields and methods introspection
                    case "NATIVETYPEPROPERTIES":
                        return await _nativeTypePropertiesAsync(interpreter, context, expression);
                    case "NATIVETYPEFIELDS":
                        return await _nativeTypeFieldsAsync(interpreter, context, expression);
                    case "NATIVETYPEMETHODS":
                        return await _nativeTypeMethodsAsync(interpreter, context, expression);
                    
                     // Calls into .NET
                    case "NATIVECALLMETHOD":
                        return await _nativeCallMethodAsync(interpreter, context, expression);
                    case "NATIVENEW":
                        return await _nativeNewAsync(interpreter, context, expression);
                    
                    // Set/Get fields and properties
                    case "NATIVESETFIELD":
                    case "NATIVESETPROPERTY":
                        return await _nativeSetFieldOrPropertyAsync(interpreter, context, expression);
                    case "NATIVEGETFIELD":
                    case "NATIVEGETPROPERTY":
                        return await _nativeGetFieldOrPropertyAsync(interpreter, context, expression);

                    // Enum
                    case "NATIVETOENUM":
                        return await _nativeToEnumAsync(interpreter, context, expression);

                    default:
                        // Unknown operators are not an exception: they log an error with the
                        // current stack trace and give null.
                        context.AddLog(LogLevel.ERROR, 0, "Operator not implemented: " + this.Operator + " " + System.Environment.StackTrace);
                        return null;
                }
            }
            catch (Exception ex)
            {
                // Building the detailed message evaluates the parameters again, and that can throw
                // too, so a plain message without the parameter dump is the fallback.
                try
                {
                    await context.AddLogAsync(LogLevel.DEBUG, 1, async () => $"Exception during .NET call: {Operator} \n\n{await _getParametersInfoAsync()}\n{ex}\n\n{Environment.StackTrace}");
                }
                catch (Exception)
                {
                    context.AddLog(LogLevel.ERROR, 0, $"Exception during .NET call: {Operator} \n\n{ex}\n\n{Environment.StackTrace}");
                }
                // Every handler failure, including exceptions thrown on purpose by the method-call
                // handler, ends here as a null result.
                return null;
            }
            
            
            //--- METHODS ---

            async Task<string> _getParametersInfoAsync()
            {
                // Builds a dump such as "Parameter 0:\nA\n\n,Parameter 1:\nB\n\n", with a comma
                // between entries but none before the first.
                StringBuilder sb = new StringBuilder();
                string sep = "";
                foreach (int p in interpreter.Expression.GetParamIndices())
                {
                    sb.Append(sep);
                    sb.Append(string.Format("Parameter {0}:\n{1}\n\n", p, ExpressionHelper.FormatForDebugOutput(await interpreter.evaluate_param_async(p))));
                    sep = ",";
                }
                return sb.ToString();
            }
        }
        
        private async Task<object?> _nativeTypePropertiesAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            // Parameter 0 must evaluate to a Type; anything else, including null, falls through to
            // the error log below.
            Type? t = await interpreter.evaluate_param_async(0) as Type;
            if (t != null)
            {
                ExpressionDictionary result = new ExpressionDictionary();
                // Members are listed from the most derived type down to its bases, so a name
                // redeclared in a base type is added again under the same key.
                foreach (var p in _getAllProperties(context.Wrapper, t))
                {
                    // Each entry is itself a dictionary, and "native" holds the PropertyInfo so
                    // later operators can work with the reflection object directly.
                    result.AddKeyValue(p.Name, new ExpressionDictionary(new (string, object?)[] {
                        ("name", p.Name),
                        ("canread", p.CanRead),
                        ("canwrite", p.CanWrite),
                        ("propertytype", p.PropertyType),
                        ("native", p)
                        }.ToImmutableArray()));
                }
                return result;
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }
        private async Task<object?> _nativeTypeFieldsAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            Type? t = await interpreter.evaluate_param_async(0) as Type;
            if (t != null)
            {
                ExpressionDictionary result = new ExpressionDictionary();
                foreach (var p in _getAllFields(context.Wrapper, t))
                {
                    // The field type is stored under "propertytype", the same key the property and
                    // method listings use, so callers can read all three the same way.
                    result.AddKeyValue(p.Name, new ExpressionDictionary(new (string, object?)[] {
                        ("name", p.Name),
                        ("ispublic", p.IsPublic),
                        ("isprivate", p.IsPrivate),
                        ("propertytype", p.FieldType),
                        ("native", p)
                        }.ToImmutableArray()));
                }
                return result;
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }
        
        private async Task<object?> _nativeTypeMethodsAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            Type? t = await interpreter.evaluate_param_async(0) as Type;
            if (t != null)
            {
                ExpressionDictionary result = new ExpressionDictionary();
                // Overloads share a name, so several methods can be added under the same key.
                foreach (var m in _getAllMethods(context.Wrapper, t))
                {
                    ExpressionDictionary p_declared = new ExpressionDictionary();
                    foreach (var p in m.GetParameters())
                    {
                        // Parameters are keyed by their declared names in declaration order, and
                        // each keeps its ParameterInfo under "native".
                        p_declared.AddKeyValue(p.Name, new ExpressionDictionary(new (string, object?)[] {
                            ("name", p.Name),
                            ("propertytype", p.ParameterType),
                            ("native", p)}.ToImmutableArray()));
                    }
                    // "propertytype" holds the return type here, matching the key used for field
                    // and property types.
                    result.AddKeyValue(m.Name, new ExpressionDictionary(new (string, object?)[] {
                        ("name", m.Name),
                        ("ispublic", m.IsPublic),
                        ("isprivate", m.IsPrivate),
                        ("propertytype", m.ReturnType),
                        ("parameters", p_declared),
                        ("native", m)
                        }.ToImmutableArray()));
                }
                return result;
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }

        private async Task<object?> _nativeSetFieldOrPropertyAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            // Parameters are the Type, the target object (null for static members), the member
            // name, the new value and an optional dictionary of index arguments.
            Type? t = await interpreter.evaluate_param_async(0) as Type;
            if (t != null)
            {
                var props = _getAllProperties(context.Wrapper, t);
                var fields = _getAllFields(context.Wrapper, t);
                object? o = await interpreter.evaluate_param_async(1);
                string name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));
                object? value = await interpreter.evaluate_param_async(3);
                var expected_index = await interpreter.evaluate_param_async(4) as ExpressionDictionary;

                // Only the values of the index dictionary are used, in its order, as indexer
                // arguments; with no dictionary the index stays null, which suits ordinary
                // properties.
                object[]? index = expected_index?.Select(e => e.Item2).ToArray();
                // The name is compared ignoring case and the loop does not stop at the first hit,
                // so every property and then every field whose name matches is assigned.
                foreach (var p in props)
                {
                    if (p.Name.EqualsWithIgnoreCase(name))
                    {
                        p.SetValue(o, value, index);
                    }
                }
                foreach (var f in fields)
                {
                    if (f.Name.EqualsWithIgnoreCase(name))
                    {
                        f.SetValue(o, value);
                    }
                }
                // The target object is returned even when no member matched, so a misspelt name
                // writes nothing and raises nothing.
                return o;
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }
        private async Task<object?> _nativeGetFieldOrPropertyAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            Type? t = await interpreter.evaluate_param_async(0) as Type;
            if (t != null)
            {
                var props = _getAllProperties(context.Wrapper, t);
                var fields = _getAllFields(context.Wrapper, t);
                object? o = await interpreter.evaluate_param_async(1);
                string name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));
                // Parameter 3 holds the index arguments here, and parameter 4 is the value to
                // return when no member matches.
                var expected_index = await interpreter.evaluate_param_async(3) as ExpressionDictionary;

                object[]? index = expected_index?.Select(e => e.Item2).ToArray();
                // Properties are searched before fields and derived types before base types, and
                // the first name match, ignoring case, wins.
                foreach (var p in props)
                {
                    if (p.Name.EqualsWithIgnoreCase(name))
                    {
                        return p.GetValue(o, index);
                    }
                }
                foreach (var f in fields)
                {
                    if (f.Name.EqualsWithIgnoreCase(name))
                    {
                        return f.GetValue(o);
                    }
                }
                // Example: reading "Missing" on a type with no such member evaluates and returns
                // parameter 4, or whatever that evaluation gives if it was not supplied.
                return await interpreter.evaluate_param_async(4);
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }

        private async Task<object?> _nativeCallMethodAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            // Parameters are the Type, the target object (null for static methods), the method
            // name and a dictionary whose values, in order, are the call arguments.
            object? type_param = await interpreter.evaluate_param_async(0);
            if (type_param is Type t)
            {
                var methods = _getAllMethods(context.Wrapper, t);
                object? o = await interpreter.evaluate_param_async(1);
                string name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));
                ExpressionDictionary m_params = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(3));
                Exception? last_exception = null;
                // Every method whose name matches, ignoring case, is tried in turn, so overloads
                // are chosen by whether the invocation accepts the argument list.
                foreach (var m in methods)
                {
                    if (m.Name.EqualsWithIgnoreCase(name))
                    {
                        try
                        {
                            // A wrong argument count or argument types move on to the next
                            // candidate; any other exception, such as one thrown inside the called
                            // method, leaves this handler and reaches the outer catch.
                            var result = m.Invoke(o, m_params.Select(t => t.Item2).ToArray());
                            last_exception = null;
                            return result;
                        }
                        catch (TargetParameterCountException tpce)
                        {
                            last_exception = tpce;
                        }
                        catch (ArgumentException ae)
                        {
                            last_exception = ae;
                        }
                    }
                }
                // When no candidate succeeds, the last argument failure is thrown, or a not-found
                // error when no method had that name; the outer catch turns either into null.
                throw last_exception ?? new ExpressionException("Method '" + name + "' not found on type " + t.Name + ".");
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }

        private async Task<object?> _nativeNewAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            object? type_param = await interpreter.evaluate_param_async(0);
            if (type_param is Type t)
            {
                // Constructor arguments are optional: without parameter 1 the object is built with
                // no arguments.
                ExpressionDictionary d = interpreter.has_param_value(1) ? ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(1)) : new ExpressionDictionary();
                var parameters_for_call = d.Select(t => t.Item2).ToArray();
                // A null argument has no runtime type, so it is looked up as object; a constructor
                // taking string would then not match exactly and is left to the search below.
                var types = parameters_for_call.Select(t => t?.GetType() ?? typeof(object)).ToArray(); // object or Type
                // Example: arguments "x" and 5 give the types string and int, so only a
                // constructor declared as (string, int) matches here.
                var exactly_matching_constructor = t.GetConstructor(types);
                if (exactly_matching_constructor != null)
                {
                    return exactly_matching_constructor.Invoke(parameters_for_call);
                }
                // Exactly matching constructor not found, it may be using optional parameters.
                // Try finding a match using optional parameters with default values.
                var constructors = t.GetConstructors();
                foreach (var constructor in constructors)
                {
                    context.AddLog(LogLevel.DEBUG, 1, () => string.Format("Constructor {0} found with parameters: {1}. Our parameters are {2} ({3}) ", constructor, constructor.GetParameters().Select(p => p.ParameterType).Join(","), parameters_for_call.Select(p => ExpressionHelper.FormatForDebugOutput(p)).Join(","), types.Join(",")));
                    // Each candidate works on a fresh copy, so defaults appended or nulls replaced
                    // for one constructor do not leak into the next.
                    var actual_parameters = parameters_for_call.ToImmutableArray().ToArray();

                    // Iterate declared parameters, check if call provided value is assignable to declared parameter or declared parameter is optional
                    bool matched = true;
                    int param_index = -1;
                    foreach (var parameter in constructor.GetParameters())
                    {
                        param_index++;
                        // Declared parameters past the supplied arguments are accepted only if
                        // they have a default, which is appended to the argument list.
                        if (param_index >= actual_parameters.Length)
                        {
                            if (!parameter.HasDefaultValue)
                            {
                                matched = false;
                                break;
                            }
                            actual_parameters = actual_parameters.ToImmutableArray().Add(parameter.HasDefaultValue ? parameter.DefaultValue : null).ToArray(); 
                            continue;
                        }
                        var p_value = actual_parameters[param_index];
                        // A null argument has no type, so assignability is decided from the
                        // declared type instead.
                        var p_type = p_value?.GetType();
                        if (p_type == null)
                        {
                            // This holds only when the declared type is object itself, and then
                            // null is passed through unchanged.
                            if (parameter.ParameterType.IsAssignableFrom(typeof(object)))
                            {
                                // Passing object to a declared object parameter, we can fix null to be a object instead
                                actual_parameters = actual_parameters.ToImmutableArray().SetItem(param_index, null).ToArray();
                                continue;
                            }
                            else if (parameter.ParameterType.IsAssignableFrom(typeof(string)))
                            {
                                // Passing null to a declared string parameter, we can fix null to be a string instead
                                actual_parameters = actual_parameters.ToImmutableArray().SetItem(param_index, string.Empty).ToArray();
                                continue;
                            }

                            context.AddLog(LogLevel.DEBUG, 1, () => string.Format("Constructor {0} doesn't match because parameter value type is null and parameter declaration type is {1}", constructor, parameter.ParameterType));
                            matched = false;
                            break;
                        }
                        // A non-null argument needs its runtime type assignable to the declared
                        // type; no numeric or other conversions are attempted.
                        if (!parameter.ParameterType.IsAssignableFrom(p_type))
                        {
                            context.AddLog(LogLevel.DEBUG, 1, () => string.Format("Constructor {0} doesn't match because parameter value type is {1} and parameter declaration type is {2}", constructor, p_type, parameter.ParameterType));
                            matched = false;
                            break;
                        }
                    }
                    
                    // The second check requires every supplied argument to be used. Example: for a
                    // constructor (string a, int b = 3) and arguments ["x"], b gets 3, param_index
                    // ends at 1 and the length is 2, so it is invoked; with ["x", 1, 2] the check
                    // 2 >= 3 fails and the constructor is skipped.
                    if (matched && param_index + 1 >= actual_parameters.Length)
                    {
                        return constructor.Invoke(actual_parameters);
                    }
                }
                // If no constructor fits, Activator is given the original arguments; if it also
                // fails, the exception reaches the outer catch and the result is null.
                return Activator.CreateInstance(t, parameters_for_call);
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }

        private async Task<object?> _nativeTypeNameAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            object? type_param = await interpreter.evaluate_param_async(0);
            if (type_param is Type t)
            {
                // Name is the simple name, without namespace or declaring type.
                return t.Name;
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }

        private async Task<object?> _nativeTypeAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            // Gives the runtime type of parameter 0, or null when that value is null; no Type
            // check is needed.
            return (await interpreter.evaluate_param_async(0))?.GetType() ?? null;
        }

        private async Task<object?> _nativeFindTypeAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            object? type_param = await interpreter.evaluate_param_async(0);
            // The name is looked up first as a full name with namespace and then as a simple name,
            // so a simple name shared by several types gives the first one found.
            string name = ExpressionHelper.ToString(type_param);
            Type? found_type = _findTypeByName(context.Wrapper, name);
            if (found_type != null)
            {
                context.AddLog(LogLevel.DEBUG, 1, () => string.Format("Type found by name '{0}': {1}", name, found_type));
            }
            else
            {
                context.AddLog(LogLevel.ERROR, 0, "Type with name '" + name + "' could not be found.");
            }
            // A missing type is logged as an error but is still returned as null rather than
            // thrown.
            return found_type;
        }

        private async Task<object?> _nativeToEnumAsync(Interpreter interpreter, IExpressionContext context, IExpression expression)
        {
            object? type_param = await interpreter.evaluate_param_async(0);
            if (type_param is Type t)
            {
                // Parameter 1 is used as text whatever its value, so both member names and numbers
                // can be given.
                string value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
                try
                {
                    // Enum.Parse takes a member name, several comma-separated names, or a number
                    // in text, and compares names with case.
                    return Enum.Parse(t, value);
                }
                catch
                {
                    // Any parse failure falls back to converting the text with ToLongUnsigned and
                    // then to the enum's underlying value; a failure here reaches the outer catch.
                    return Enum.ToObject(t, value.ToLongUnsigned());
                }
            }
            context.AddLog(LogLevel.ERROR, 0, "First parameter must be a Type: " + this.Operator + " " + System.Environment.StackTrace);
            return null;
        }
        
         /// <summary>
         /// A null type gives an empty list without touching the cache; otherwise the field list is
         /// built once per cache key.
         /// </summary>
         static ImmutableArray<FieldInfo> _getAllFields(Wrapper wrapper, Type? t)
         {
             if (t == null) return ImmutableArray<FieldInfo>.Empty;
             // The factory uses the captured type rather than the key, so the key only decides
             // when a cached list is reused.
             return _cacheFields.Get(wrapper, t.AssemblyQualifiedName ?? t.Name, key => _internal_getAllFields(t).ToImmutableArray());

         }
        static ImmutableArray<PropertyInfo> _getAllProperties(Wrapper wrapper, Type? t)
        {
            if (t == null) return ImmutableArray<PropertyInfo>.Empty;
            return _cacheProperties.Get(wrapper, t.AssemblyQualifiedName ?? t.Name, key => _internal_getAllProperties(t).ToImmutableArray());
        }
        static ImmutableArray<MethodInfo> _getAllMethods(Wrapper wrapper, Type? t)
        {
            if (t == null) return ImmutableArray<MethodInfo>.Empty;
            return _cacheMethods.Get(wrapper, t.AssemblyQualifiedName ?? t.Name, key => _internal_getAllMethods(t).ToImmutableArray());
        }
        static Type? _findTypeByName(Wrapper wrapper, string name)
        {
            // An empty or null name returns null at once and adds nothing to the cache.
            if (string.IsNullOrEmpty(name)) return null;
            return _cacheTypes.Get(wrapper, name, key =>
            {
                Type? result = null;
                if (result == null)
                    result = _internal_findTypeByName(name, true); // First try full name
                if (result == null)
                    result = _internal_findTypeByName(name, false); // Now try without namespaces
                return result;
            });
        }

        static IEnumerable<FieldInfo> _internal_getAllFields(Type? t)
        {
            if (t == null) return Enumerable.Empty<FieldInfo>();
            // DeclaredOnly plus the recursion over base types collects private members of base
            // classes too, which a single lookup on the derived type would not return.
            const BindingFlags bf = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
            // The order is the type's own fields first, then each base type in turn, ending with
            // the chain's root; derived-first order is what the get and set handlers rely on.
            return t.GetFields(bf).Concat(_internal_getAllFields(t.GetTypeInfo().BaseType));
        }
        
        static IEnumerable<PropertyInfo> _internal_getAllProperties(Type? t)
        {
            if (t == null) return Enumerable.Empty<PropertyInfo>();
            const BindingFlags bf = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
            // Same walk as for fields: the type's own properties, public or not and static or
            // instance, then those of each base type.
            return t.GetProperties(bf).Concat(_internal_getAllProperties(t.GetTypeInfo().BaseType));
        }
        
        static IEnumerable<MethodInfo> _internal_getAllMethods(Type? t)
        {
            if (t == null) return Enumerable.Empty<MethodInfo>();
            const BindingFlags bf = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
            // Methods declared on every type in the chain are included, so an override and the
            // base method it replaces both appear, the override first.
            return t.GetMethods(bf).Concat(_internal_getAllMethods(t.GetTypeInfo().BaseType));
        }
        
        static Type? _internal_findTypeByName(string name, bool full_name)
        {
            // Assemblies are scanned in the order the application domain returns them, and the
            // first matching type ends the search.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types = new Type[0];
                try
                {
                    // GetTypes can throw for an assembly whose types cannot all be loaded; the
                    // array then stays empty and that assembly is skipped.
                    types = assembly.GetTypes();
                }
                catch (Exception ex)
                {
                    Log.RemoveLater(ex);
                }
                
                foreach (Type type in types)
                {
                    // FullName includes the namespace and, for nested types, the declaring type,
                    // while Name is the bare type name.
                    if ((full_name && type.FullName == name) || (!full_name && type.Name == name))
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }
}
