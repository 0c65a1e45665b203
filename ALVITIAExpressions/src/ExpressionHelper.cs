/*
 * Static helpers that the expression engine uses to send an expression to the interpreter or to a
 * compiler. They also convert loosely typed values (strings, numbers, enums, timestamps, models,
 * collections) into bools, numbers, strings, JSON and debug text, and read, write or call members
 * on models, indexed objects and ExpressionDictionary values. Most conversions first pass the
 * value through ToDictionaryIfLikeDictionary, so any collection that is not a string is handled as
 * an ExpressionDictionary. ToActualValue parses strings back into typed values, and both sorting
 * and debug formatting rely on it. Two static caches, one for indent strings and one for
 * property-name candidates, are shared by all callers.
 */
using System;
using System.ArrayExtended;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions.Reflection;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Expressions
{
    public static class ExpressionHelper
    {
        /// <summary>
        /// Dispatches on the context's current target from PeekTarget. EVALUATION runs the
        /// interpreter, PARSABLE compiles synchronously and wraps the text in a completed task, and
        /// SQL compiles asynchronously. Any other target gives a completed task holding null. The
        /// indentation is passed only to the two compilers.
        /// </summary>
        public static Task<object> ProcessExpressionAsync(this IExpressionContext context, IExpression expression, int indentation = 0)
        {
            var target = context.PeekTarget();
            Task<object> result;
            switch (target)
            {
                case ExpressionTargetLanguage.EVALUATION:
                    result = ExpressionInterpreter.InternalEvaluateExpressionAsync(context, expression);
                    break;

                case ExpressionTargetLanguage.PARSABLE:
                    result = Task.FromResult((object)ExpressionCompiler.CompileExpressionParsable(context, expression, indentation));
                    break;

                case ExpressionTargetLanguage.SQL:
                    result = ExpressionCompiler.CompileExpressionSqlAsync(context, expression, indentation);
                    break;

                default:
                    result = Task.FromResult((object)null);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Treats null, empty, whitespace and the single string "0" as no code, so "0" gives false
        /// while "00" or "x" give true.
        /// </summary>
        public static bool IsThereCode(this string s)
        {
            return !string.IsNullOrWhiteSpace(s) && s != "0";
        }

        /// <summary>
        /// Decides truthiness by runtime type, in order: a bool as it is, long and int when
        /// nonzero, timestamps through IsNotNull, dictionaries when their length is not zero, and
        /// any IModel as true. Everything else goes through ToString and is lowercased.
        /// </summary>
        public static bool ToBool(this object o)
        {
            if (o is Enum)
            {
                return o != null;
            }

            if (o is bool)
            {
                return (bool)o;
            }

            if (o is long l)
            {
                return l != 0;
            }

            if (o is int i)
            {
                return i != 0;
            }

            if (o is UnixTimestamp timestamp)
            {
                return timestamp.IsNotNull();
            }

            if (o is ExpressionDictionary dictionary)
            {
                return dictionary.Length != 0;
            }

            if (o is IModel)
            {
                return true;
            }

            // After lowercasing, "", "false", "0", "0.0" and "null" are false and any other text
            // is true. So "False" and "NULL" give false, while "0.00" and "no" give true.
            var s = ExpressionHelper.ToString(o).ToLower();

            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            if (s == "false" || s == "0" || s == "0.0")
            {
                return false;
            }

            if (s == "null")
            {
                return false;
            }

            return s.Length != 0;
        }

        /// <summary>
        /// Turns a string back into a typed value and returns anything that is not a string
        /// unchanged. The words true, false and null are matched without regard to case and become
        /// true, false and null.
        /// </summary>
        public static object ToActualValue(object o)
        {
            if (o is string s)
            {
                var it = s.ToLower();

                if (it == "true")
                {
                    return true;
                }

                if (it == "false")
                {
                    return false;
                }

                if (it == "null")
                {
                    return null;
                }

                if (s.Length != 0)
                {
                    if (s.Any(c => char.IsDigit(c)))
                    {
                        if (s.All(c => char.IsDigit(c) || c == '-'))
                        {
                            return s.ToLong();
                        }
                    }

                    if (s.Length != 0)
                    {
                        if (s.Any(c => char.IsDigit(c)))
                        {
                            if (s.All(c => char.IsDigit(c) || c == '-' || c == '.'))
                            {
                                return s.ToDouble();
                            }
                        }
                    }
                }
            }

            return o;
        }

        /// <summary>
        /// Builds a sort key. Numbers, including numeric strings, get six decimals and are
        /// left-padded with spaces to 20 characters, so for non-negative numbers string order
        /// matches numeric order. For example, 42 gives "42.000000" after 11 spaces, and "3.5"
        /// gives "3.500000" after 12 spaces.
        /// </summary>
        public static string ToValueSortable(this object o)
        {
            var obj = ExpressionHelper.ToActualValue(o);

            if (obj is long)
            {
                return (((long)obj).ToString(CultureInfo.InvariantCulture) + ".000000").PadLeft(20);
            }

            if (obj is double)
            {
                return ((double)obj).ToString("0.000000", CultureInfo.InvariantCulture).PadLeft(20);
            }
            else
            {
                // This forces non-numbers to sort alphabetically at the bottom
                return ExpressionHelper.ToString(obj);
            }
        }

        /// <summary>
        /// Counts the literal text "null" as null, as well as a null reference. The comparison is
        /// case-sensitive, so "NULL" and "" are not null here.
        /// </summary>
        public static bool IsStringNull(this string s)
        {
            return s is null || s == "null";
        }

        /// <summary>
        /// Like IsStringNull, but also true for the empty string; a string of whitespace still
        /// counts as a value.
        /// </summary>
        public static bool IsStringNullOrEmpty(string s)
        {
            return s is null || s == "null" || string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Converts to long by type: long and int directly, bool to 1 or 0, and enums through their
        /// ToString text. Anything else goes through its string form, and null gives 0.
        /// </summary>
        public static long ToLong(object o)
        {
            if (o is Enum @enum)
            {
                return @enum.ToString().ToLong();
            }

            if (o is long)
            {
                return (long)o;
            }

            if (o is int)
            {
                return (int)o;
            }

            if (o is bool)
            {
                return (bool)o ? 1 : 0;
            }

            if (o is UnixTimestamp timestamp)
            {
                timestamp.UnixTimeSeconds.ToString();
            }

            return o?.ToString()?.ToLong() ?? 0;
        }

        /// <summary>
        /// Converts to double the same way: double and float directly, bool to 1 or 0, and enums
        /// through their text. Every other type, int included, goes through its string form, and
        /// null gives 0.
        /// </summary>
        public static double ToDouble(object o)
        {
            if (o is Enum @enum)
            {
                return @enum.ToString().ToDouble();
            }

            if (o is double)
            {
                return (double)o;
            }

            if (o is float)
            {
                return (float)o;
            }

            if (o is bool)
            {
                return (bool)o ? 1 : 0;
            }

            if (o is UnixTimestamp timestamp)
            {
                timestamp.UnixTimeSeconds.ToString();
            }

            return o?.ToString()?.ToDouble() ?? 0;
        }

        /// <summary>
        /// Produces the engine's text form. Collections first become an ExpressionDictionary,
        /// timestamps give their Unix seconds, bools give lowercase "true" or "false", and models
        /// give the debug text of their dictionary form. The rest goes to PrimitiveConverter, and a
        /// null result falls back to an empty string, so this never returns null.
        /// </summary>
        public static string ToString(object o)
        {
            o = ExpressionHelper.ToDictionaryIfLikeDictionary(o);

            if (o is UnixTimestamp)
            {
                var timestamp = (UnixTimestamp)o;
                return timestamp.UnixTimeSeconds.ToString();
            }
            else if (o is Enum @enum)
            {
                return @enum.ToString();
            }
            else if (o is bool)
            {
                return ((bool)o) ? "true" : "false";
            }

            if (o is ExpressionDictionary dictionary)
            {
                return dictionary.ToString() ?? string.Empty;
            }

            if (o is IModel model)
            {
                return ExpressionHelper.ToDictionary(model).FormatForDebugOutput(true) ?? string.Empty;
            }

            return PrimitiveConverter.ToString(o) ?? string.Empty;
        }

        /// <summary>
        /// Resolves a type argument. A Type or an ExpressionReflectionType yields exactly one
        /// entry. Anything else is read as a type name and looked up by name, which can give
        /// several matches or none, so callers must handle an empty array.
        /// </summary>
        public static ImmutableArray<Type> ToType(IExpressionContext context, object raw_type)
        {
            ImmutableArray<Type> found_types;
            var desired_type_name = default(string);

            if (raw_type is Type type)
            {
                found_types = new[] { type }.ToImmutableArray();
            }
            else if (raw_type is ExpressionReflectionType reflection_type)
            {
                found_types = new[] { reflection_type.Type }.ToImmutableArray();
            }
            else
            {
                desired_type_name = ExpressionHelper.ToString(raw_type);
                found_types = ExpressionReflectionHelpers._FindTypes.FindType(desired_type_name);

                // The message is passed as a lambda, so the joined list of full names is built
                // only when the log call invokes it.
                context.AddLog(LogLevel.DEBUG, 0, () => $"Found {found_types.Length} types for type name '{desired_type_name}': {found_types.Select(t => t.FullName).Join(", ")}");
            }

            return found_types;
        }

        /// <summary>
        /// Reads a parameter as text. A GetVariableExpression is not evaluated; its own first
        /// parameter is taken instead. Any other parameter is processed in the context first.
        /// Either way the result is a string and never null.
        /// </summary>
        public static async Task<string> GetStringDirectlyOrFromGetVariableAsync(this IExpressionContext context, IExpression expression, int index)
        {
            string output;

            if (expression.GetParamValue(index) is GetVariableExpression value)
            {
                output = ExpressionHelper.ToString(value.GetParamValue(0));
            }
            else
            {
                output = ExpressionHelper.ToString(await expression.GetParamProcessedAsync(context, index));
            }

            if (output is null || string.IsNullOrEmpty(output))
            {
                output = string.Empty;
            }

            return output;
        }

        /// <summary>
        /// Unwraps a number inside double quotes: the text 3.14 with surrounding quotes returns
        /// 3.14 without them. Text with anything but digits and dots inside the quotes, or text
        /// without quotes, is returned as given, and null gives an empty string.
        /// </summary>
        public static string FormatLiteral(string s)
        {
            var match = Regex.Match(s ?? string.Empty, "^\"([0-9.]+)\"$", RegexOptions.IgnoreCase);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return s ?? string.Empty;
        }

        /// <summary>
        /// Returns an ExpressionDictionary as it is and hands any other value, null included, to
        /// ExpressionDictionary.FromObject.
        /// </summary>
        public static ExpressionDictionary ToDictionary(this object obj)
        {
            return obj is ExpressionDictionary dic ? dic : ExpressionDictionary.FromObject(obj);
        }

        /// <summary>
        /// Normalises collections to ExpressionDictionary and leaves other values alone. The order
        /// of checks matters: strings are enumerable, so a string is returned before the
        /// IEnumerable test would catch it. Each branch falls through to the next when its
        /// conversion gives null, and the Array branch is reached only if the IEnumerable
        /// conversion gave null.
        /// </summary>
        public static object ToDictionaryIfLikeDictionary(object obj)
        {
            if (obj is ExpressionDictionary)
            {
                return obj;
            }

            if (obj is string str)
            {
                return str;
            }

            if (obj is INonGenericEquatableDictionary equatableNGDictionary)
            {
                var dic2 = ToDictionary(equatableNGDictionary);

                if (dic2 != null)
                {
                    return dic2;
                }
            }

            if (obj is IDictionary dictionary)
            {
                var dic = ToDictionary(dictionary);

                if (dic != null)
                {
                    return dic;
                }
            }

            if (obj is IEnumerable enumerable)
            {
                var list = ToDictionary(enumerable);

                if (list != null)
                {
                    return list;
                }
            }

            if (obj is Array array)
            {
                var list = ToDictionary(array);

                if (list != null)
                {
                    return list;
                }
            }

            return obj;
        }

        /// <summary>
        /// Static cache of indent strings keyed by level; AtomicDictionary holds it, and all
        /// callers share it.
        /// </summary>
        static readonly AtomicDictionary<int, string> _indents = new AtomicDictionary<int, string>();

        /// <summary>
        /// Uses four spaces per level, built once per level and then reused: GetIndent(2) gives
        /// eight spaces and GetIndent(0) gives an empty string.
        /// </summary>
        public static string GetIndent(int indent)
        {
            return _indents.GetOrAddValue(indent, i => Enumerable.Repeat("    ", i).Join(""));
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of
        /// each quote is not doubled again. For example, a"b\c becomes "a\"b\\c" with the
        /// surrounding quotes. A null string throws on the first Replace.
        /// </summary>
        public static string EscapeWithDoubleQuote(this string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Escapes in the same order as EscapeWithDoubleQuote, but wraps the text in single quotes
        /// and escapes single quotes instead.
        /// </summary>
        public static string EscapeWithSingleQuote(string s)
        {
            return "'" + s.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
        }

        /// <summary>
        /// Renders any value as debug text. Null becomes null, services show only their type name,
        /// and models show their type name with id and server_id; the LONG style also appends the
        /// model's dictionary text.
        /// </summary>
        public static string FormatForDebugOutput(this object obj, DebugOutputFormatStyle style = DebugOutputFormatStyle.DEFAULT)
        {
            obj = ToDictionaryIfLikeDictionary(obj);

            if (obj is Enum @enum)
            {
                return @enum.ToString();
            }

            if (obj == null)
            {
                return "null";
            }

            if (obj is IService service)
            {
                return service.GetType().Name;
            }

            if (obj is ExpressionDictionary dictionary)
            {
                return dictionary.FormatForDebugOutput();
            }

            if (obj is IModel model)
            {
                var sb = new StringBuilder();
                sb.Append($"{model.GetType().Name}(id={model.id},server_id={model.server_id})");

                if (style == DebugOutputFormatStyle.LONG)
                {
                    sb.Append(ToDictionary(model).FormatForDebugOutput());
                }

                return sb.ToString();
            }

            // Primitive values are rendered from their string form as parsed back by
            // ToActualValue. So the text "42" prints bare as 42, while "1.5" and "true" print
            // inside quotes, and an empty string prints as a pair of quotes.
            var str = PrimitiveConverter.ToString(obj) ?? string.Empty;
            if (str.Length == 0)
            {
                return "\"\"";
            }

            var actual_value = ToActualValue(str);
            if (actual_value is long)
            {
                return ((long)actual_value).ToString(CultureInfo.InvariantCulture);
            }
            else if (actual_value is double)
            {
                return EscapeWithDoubleQuote(((double)actual_value).ToString(CultureInfo.InvariantCulture));
            }
            else if (actual_value is bool)
            {
                return ((bool)actual_value) ? "\"true\"" : "\"false\"";
            }

            return EscapeWithDoubleQuote(str);
        }

        /// <summary>
        /// Serialises to JSON. Null, after collection normalisation, gives an empty string rather
        /// than the JSON literal null. An ExpressionDictionary is serialised through a dictionary
        /// built from its Data pairs, with the first item as key and the second as value.
        /// </summary>
        public static string ToJson(object o)
        {
            o = ExpressionHelper.ToDictionaryIfLikeDictionary(o);

            if (o == null)
            {
                return "";
            }

            if (o is ExpressionDictionary dictionary)
            {
                return dictionary.Data.ToDictionarySafe(t => t.Item1, t => t.Item2).ToJson();
            }

            return o.ToJson();
        }

        /// <summary>
        /// Resolves the role list for a User or for a dictionary describing a user, and reports
        /// whether the value was one of these. Any other value gets an empty list and false.
        /// </summary>
        public static bool GetExtendedRoles(Wrapper wrapper, object prop_obj, out EquatableList<string> extended_roles)
        {
            if (prop_obj is User user)
            {
                extended_roles = user.Roles;
                return true;
            }

            if (prop_obj is ExpressionDictionary dictionary)
            {
                // Reads both the singular and plural key of each kind. Role, group and team values
                // are lowercased, company values uppercased, user ids converted to long and user
                // names lowercased, and the four lists go to UserRoles.GetExtendedRoles.
                // FlattenToStrings expands each value through its dictionary form before
                // converting.
                extended_roles = UserRoles.GetExtendedRoles(wrapper, FlattenToStrings(new object[] { dictionary.GetValueOrDefault("user_role", () => null), dictionary.GetValueOrDefault("user_roles", () => null), dictionary.GetValueOrDefault("user_group", () => null), dictionary.GetValueOrDefault("user_groups", () => null), dictionary.GetValueOrDefault("user_team", () => null), dictionary.GetValueOrDefault("user_teams", () => null) }).Select(s => s.ToLower()), FlattenToStrings(new object[] { dictionary.GetValueOrDefault("user_company", () => null) }).Select(s => s.ToUpper()), FlattenToStrings(new object[] { dictionary.GetValueOrDefault("user_id", () => null), dictionary.GetValueOrDefault("user_ids", () => null) }).Select(s => s.ToLong()), FlattenToStrings(new object[] { dictionary.GetValueOrDefault("user_name", () => null), dictionary.GetValueOrDefault("user_names", () => null) }).Select(s => s.ToLower()));

                return true;
            }

            extended_roles = EquatableList<string>.Empty;
            return false;
        }

        /// <summary>
        /// Cache of candidate names keyed by runtime type and given name. Only Model, Table and
        /// IIndexedObject values fill it, and each write replaces the whole immutable dictionary.
        /// </summary>
        static ImmutableDictionary<(Type, string), ImmutableArray<string>> _cached_property_name_possibilities = ImmutableDictionary<(Type, string), ImmutableArray<string>>.Empty;

        public static ImmutableArray<string> GetPropertyNamePossibilities(object prop_obj, string prop_name_given)
        {
            if (prop_obj == null)
            {
                return ImmutableArray<string>.Empty;
            }

            // Caching by type assumes every instance of a cacheable type gives the same
            // candidates, although the list is built from the table name or prefixes read from the
            // instance.
            var is_cacheable = prop_obj is Model || prop_obj is Table || prop_obj is IIndexedObject;

            var cache_key = (prop_obj.GetType(), prop_name_given);

            if (is_cacheable)
            {
                if (_cached_property_name_possibilities.TryGetValue(cache_key, out var cached_value))
                {
                    return cached_value;
                }
            }

            // The cache lookup above uses the name as given, so a null name is cached under its
            // own key. From here on a null name is handled as an empty string.
            if (prop_name_given is null)
            {
                prop_name_given = string.Empty;
            }

            prop_obj = ExpressionHelper.ToDictionaryIfLikeDictionary(prop_obj);

            IEnumerable<string> property_names = new[] { prop_name_given };

            if (prop_obj is Model model)
            {
                // Every "list_" and any leading underscores are removed from the table name, so
                // "list_orders" gives "orders". The given name is then offered with "orders_" or
                // "_orders_" in front, so "total" also tries "orders_total" and "_orders_total";
                // the two ReplaceStart variants cover a name that already carries the prefix. A
                // model without a table throws ArgumentNullException.
                var table_name = (model.Table?.TableName ?? throw new ArgumentNullException(nameof(model.Table))).Replace("list_", "").TrimStart('_');
                property_names = property_names.Extend(prop_name_given.ReplaceStart(table_name + "_", ""), prop_name_given.ReplaceStart("_" + table_name + "_", ""), table_name + "_" + prop_name_given, "_" + table_name + "_" + prop_name_given);
            }

            // Tables add the same four variants, built from their own table name.
            if (prop_obj is Table table)
            {
                var table_name = (table.TableName ?? throw new ArgumentNullException(nameof(Table))).Replace("list_", "").TrimStart('_');
                property_names = property_names.Extend(prop_name_given.ReplaceStart(table_name + "_", ""), prop_name_given.ReplaceStart("_" + table_name + "_", ""), table_name + "_" + prop_name_given, "_" + table_name + "_" + prop_name_given);
            }

            // Indexed objects add the same four variants for each of their property prefixes, in
            // prefix order.
            if (prop_obj is IIndexedObject indexed_object)
            {
                foreach (var object_prop_name in indexed_object.PropertyPrefixes)
                {
                    property_names = property_names.Extend(prop_name_given.ReplaceStart(object_prop_name + "_", ""), prop_name_given.ReplaceStart("_" + object_prop_name + "_", ""), object_prop_name + "_" + prop_name_given, "_" + object_prop_name + "_" + prop_name_given);
                }
            }

            var cached_value2 = property_names.ToImmutableArray();

            if (is_cacheable)
            {
                _cached_property_name_possibilities = _cached_property_name_possibilities.SetItem(cache_key, cached_value2);
            }

            return cached_value2;
        }

        /// <summary>
        /// Reads a member by name and reports whether it exists. On a model, id and server_id
        /// always exist. Any other name reads the property and counts as existing only if a column
        /// of the model's table has that property name; failing that, a model that is an
        /// IIndexedObject gets a second lookup. The value read from the model is returned through
        /// out_value even when the name is not found.
        /// </summary>
        public static bool TryGetPropertyValue(object prop_obj, string prop_name, out object out_value)
        {
            prop_obj = ExpressionHelper.ToDictionaryIfLikeDictionary(prop_obj);

            if (prop_name is null)
            {
                prop_name = string.Empty;
            }

            if (prop_obj is Model model)
            {
                object value;
                bool existing;
                switch (prop_name)
                {
                    case "id":
                        value = model.id;
                        existing = true;
                        break;
                    case "server_id":
                        value = model.server_id;
                        existing = true;
                        break;
                    default:
                        value = model.GetPropertyValue<object>(prop_name);
                        existing = model.Table.Columns.Values.Any(c => c.PropertyName == prop_name);
                        break;
                }

                if (!existing)
                {
                    if (model is IIndexedObject indexed_object2 && indexed_object2.TryGetPropertyValue(prop_name.Length, prop_name, out var value2))
                    {
                        value = value2;
                        existing = true;
                    }
                }

                out_value = value;
                return existing;
            }

            // For values that are not models, indexed objects use their own lookup. Dictionaries
            // are scanned for the first key equal to the name, compared case-sensitively.
            if (prop_obj is IIndexedObject indexed_object)
            {
                if (indexed_object.TryGetPropertyValue(prop_name.Length, prop_name, out var value))
                {
                    out_value = value;
                    return true;
                }
            }
            else if (prop_obj is ExpressionDictionary dictionary)
            {
                foreach (var (key, value) in dictionary)
                {
                    if (key == prop_name)
                    {
                        out_value = value;
                        return true;
                    }
                }
            }

            out_value = null;
            return false;
        }

        /// <summary>
        /// Writes a member by name. prop_obj is passed by reference because it is first replaced by
        /// its dictionary form and, for a dictionary, by what AddKeyValue returns, so callers must
        /// keep using the updated reference. Indexed objects are tested before models, so a model
        /// that is also an IIndexedObject is written through its indexed setter. Returns false only
        /// for a value of none of these kinds.
        /// </summary>
        public static bool TrySetPropertyValue(ref object prop_obj, string prop_name, object prop_value)
        {
            prop_obj = ExpressionHelper.ToDictionaryIfLikeDictionary(prop_obj);

            if (prop_name is null)
            {
                prop_name = string.Empty;
            }

            if (prop_obj is IIndexedObject indexed_object)
            {
                indexed_object.SetPropertyValue(prop_name.Length, prop_name, prop_value);

                return true;
            }

            if (prop_obj is ExpressionDictionary dictionary)
            {
                prop_obj = dictionary = dictionary.AddKeyValue((prop_name, prop_value));

                return true;
            }

            if (prop_obj is Model model)
            {
                model.SetPropertyValue(prop_name, prop_value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls a method on a value. Calling save, in any case, on an IModel saves it and returns
        /// the model itself. Otherwise the method is looked up by name and parameters on the Static
        /// wrapper's type, or on the reflection type of the value's runtime type. A found method
        /// with no InvokeFunc gives (true, null), and the result may be a Task, which Await can
        /// unwrap; nothing found gives (false, null).
        /// </summary>
        public static async Task<(bool called, object result)> TryCallMethodAsync(IExpressionContext context, object method_obj, Identifier method_name, ImmutableArray<object> method_parameters)
        {
            if (method_obj is IModel model && method_name.Value.EqualsWithIgnoreCase("save"))
            {
                await model.SaveAsync();
                return (true, model);
            }

            if (method_obj is Static obj)
            {
                var type = obj.Type;

                if (!(type is null))
                {
                    var method_info = type.FindMethod(context, method_obj, method_name, method_parameters);

                    if (!(method_info is null))
                    {
                        return (true, method_info.InvokeFunc?.Invoke());
                    }
                }
            }
            else
            {
                var type = ExpressionReflectionType.Get(method_obj?.GetType());

                if (!(type is null))
                {
                    var method_info = type.FindMethod(context, method_obj, method_name, method_parameters);

                    if (!(method_info is null))
                    {
                        return (true, method_info.InvokeFunc?.Invoke());
                    }
                }
            }

            return (false, null);
        }

        public static long ScriptAssetVersion { get; set; } = -1;

        public static ImmutableArray<string> OperatorPrecedence = new[] { "->", ".", "?->", "?.", "*", "/", "%", "+", "-", "<<", ">>", "<", ">", "<=", ">=", "is", "as", "==", "!=", "&", "^", "|", "&&", "||", "??", "=", "=>" }.ToImmutableArray();

        public static ImmutableArray<string> OperatorsFinal = new[] { "EXEC", "SETFUNCTION", "DECLAREFUNCTION" }.ToImmutableArray();

        /// <summary>
        /// Unwraps a task result. The task is awaited, so a faulted task throws here, and then its
        /// Result is read by reflection because the generic type is not known at this point. A
        /// plain Task has no Result property and gives null; a VoidTaskResult, which the runtime
        /// uses for tasks without a value, is also turned into null. Values that are not tasks pass
        /// through unchanged.
        /// </summary>
        public static async Task<object> Await(object ret)
        {
            if (ret is Task task)
            {
                await task;
                var prop = task.GetType().GetProperty("Result");
                ret = prop?.GetValue(task);

                if (ret?.GetType().FullName == "System.Threading.Tasks.VoidTaskResult")
                {
                    ret = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Turns each value into its dictionary form and converts every entry value to a string,
        /// joining the results in input order.
        /// </summary>
        internal static IEnumerable<string> FlattenToStrings(object[] values)
        {
            return values.SelectMany(v => ToDictionary(v).Values.Select(s => ExpressionHelper.ToString(s)));
        }
    }
}
