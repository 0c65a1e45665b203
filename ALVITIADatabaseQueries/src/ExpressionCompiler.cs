/*
 * Translates a LINQ expression tree into a SQL text fragment by recursive descent.
 * CompileExpression picks an overload by node type, and each overload compiles its children
 * through CompileExpression again and joins their CommandText. Constants and captured values
 * become "?" placeholders and are appended to the shared queryArgs list in the order they are
 * visited, which keeps the list aligned with the placeholders in the text. Column names come from
 * the context. Unsupported nodes raise ExpressionCompilerException, and every exception is logged
 * and rethrown.
 */
using ALVITIA.Standard;
using ALVITIA.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace ALVITIA.DatabaseQueries
{
    /// <summary>
    /// Compiles a LINQ expression to <seealso cref="ExpressionCompileResult"/>. 
    /// <seealso cref="ExpressionCompileResult"/> contains a sql command text fragment and an optional value. 
    /// 
    /// For example "s => s.Id == 5 || s.Id &lt; 13" is compiled to "((\"id\" = ?) or (\"id\" &lt; ?))" with the query
    /// arguments 5 and 13.
    /// 
    /// Supported Expressions are:
    ///<list type="bullet">
    /// <item><description>Parameter Expression: referes to an input parameter, for example the lambda expression "s" of "Query.Select(s => s.Id)"</description></item>
    /// <item><description>Constant Expression: for example "3"</description></item>
    /// <item><description>Member Expression: a property of a class, for example "s.Id"</description></item>
    /// <item><description>Member Init Expression: an expression with multiple members, for example "new { o1 = s.Name, o2 = s.Lastname }"</description></item>
    /// <item><description>Unary Expression: a conversion or a negation, for example "!s.Active"</description></item>
    /// <item><description>Binary Expression: an expression that is combined with other expressions, for example "s.Id = 3"</description></item>
    /// <item><description>New Array Expression: for example "new[] { 1, 2, 3 }"</description></item>
    /// <item><description>Method Call Expression: for example "s.Name.StartsWith(\"A\")"</description></item>
    /// </list>
    /// </summary>
    public static class ExpressionCompiler
    {

        /// <summary>    
        /// Main entry method: compiles the expression (AST) into a sql command text fragment. Query arguments are appended to <paramref name="queryArgs"/>. Each expression type has its own private _compileExpression method.
        /// </summary>
        public static ExpressionCompileResult CompileExpression(Expression expr, List<object> queryArgs, IExpressionCompilerContext context)
        {
            try
            {
                // A null expression is rejected with ExpressionCompilerException, which the catch
                // below logs before rethrowing.
                if (expr == null)
                {
                    throw new ExpressionCompilerException("Expression is NULL");
                }

                // Each branch casts to the concrete node type so that the matching private
                // _compileExpression overload is chosen.
                if (expr is ParameterExpression)
                {
                    return _compileExpression((ParameterExpression)expr, queryArgs, context);
                }
                else if (expr is MemberInitExpression)
                {
                    // this handles the case .update(x => new... { Prop = ... })
                    return _compileExpression((MemberInitExpression)expr, queryArgs, context);
                }
                else if (expr is BinaryExpression)
                {
                    return _compileExpression((BinaryExpression)expr, queryArgs, context);
                }
                else if (expr is UnaryExpression)
                {
                    return _compileExpression((UnaryExpression)expr, queryArgs, context);
                }
                else if (expr is ConstantExpression)
                {
                    return _compileExpression((ConstantExpression)expr, queryArgs, context);
                }
                else if (expr is NewArrayExpression)
                {
                    return _compileExpression((NewArrayExpression)expr, queryArgs, context);
                }
                else if (expr is MemberExpression)
                {
                    // this handles the case .get(x => x.prop = 5)
                    return _compileExpression((MemberExpression)expr, queryArgs, context);
                }
                else if (expr is MethodCallExpression)
                {
                    // this handles the case .get(x => x.prop.StartsWith("a"))
                    return _compileExpression((MethodCallExpression)expr, queryArgs, context);
                }

                // Any other node kind is unsupported, including a LambdaExpression, so callers
                // must pass a lambda's Body rather than the lambda itself.
                throw new ExpressionCompilerException("Cannot compile: " + expr.NodeType.ToString());
            }
            catch (Exception e)
            {
                // CompileExpression is reentered for every child node, so a failure deep in the
                // tree is logged once at each enclosing level before it reaches the caller.
                Log.Fatal(e);
                throw;
            }
        }

        private static ExpressionCompileResult _compileExpression(ParameterExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // A bare parameter compiles to its own name and adds no argument; member access on a
            // parameter is handled by the MemberExpression overload instead.
            return new ExpressionCompileResult(p.Name);
        }

        private static ExpressionCompileResult _compileExpression(MemberInitExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // Only the bound values are kept, in binding order, and member names are dropped: new
            // T { A = 1, B = s.X } gives "?, " followed by the column text for X, with 1 appended
            // to queryArgs.
            var propertyExprList = new List<string>();
            foreach (var memberBinding in p.Bindings)
            {
                // A list or member-member binding is not a MemberAssignment, so this cast throws
                // InvalidCastException, which is logged and rethrown.
                var memberBindingAssignment = (MemberAssignment)memberBinding;
                if (memberBindingAssignment.Expression != null)
                {
                    propertyExprList.Add(CompileExpression(memberBindingAssignment.Expression, queryArgs, context).CommandText);
                }
            }
            return new ExpressionCompileResult(propertyExprList.Join(", "));
        }

        private static ExpressionCompileResult _compileExpression(BinaryExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // The left side is compiled before the right so that arguments land in queryArgs in
            // the same order as their placeholders in the text.
            ExpressionCompileResult leftParameter = CompileExpression(p.Left, queryArgs, context);
            ExpressionCompileResult rightParameter = CompileExpression(p.Right, queryArgs, context);

            string cmdText;
            // handle a "NULL" constant: this has to be compiled to "IS" or "IS NOT"
            if (leftParameter.CommandText == "?" && leftParameter.Value == null)
            {
                cmdText = _compileBinaryExpressionWithNull(p, rightParameter);
            }
            else if (rightParameter.CommandText == "?" && rightParameter.Value == null)
            {
                cmdText = _compileBinaryExpressionWithNull(p, leftParameter);
            }
            else
            {
                // Every binary result is parenthesised, which keeps the tree's nesting without
                // precedence rules: s.A == 1 || s.B < 2 gives "((a = ?) or (b < ?))" with the
                // column names quoted. The result carries no Value.
                cmdText = $"({leftParameter.CommandText} {_getSqlName(p)} {rightParameter.CommandText})";
            }

            return new ExpressionCompileResult(cmdText);
        }

        private static string _compileBinaryExpressionWithNull(BinaryExpression expression, ExpressionCompileResult parameter)
        {
            // Only == and != have a null form: s.Name == null gives "(name is ?)" with the name
            // column quoted and null bound.
            if (expression.NodeType == ExpressionType.Equal)
                return $"({parameter.CommandText} is ?)";
            else if (expression.NodeType == ExpressionType.NotEqual)
                return $"({parameter.CommandText} is not ?)";
            else
                throw new ExpressionCompilerException($"Cannot compile Null-BinaryExpression with type {expression.NodeType}");
        }

        private static string _getSqlName(BinaryExpression expr)
        {
            // And and Or are the non-short-circuit C# & and | operators, while AndAlso and OrElse
            // are && and ||.
            switch (expr.NodeType)
            {
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                case ExpressionType.And:
                    return "&";
                case ExpressionType.AndAlso:
                    return "and";
                case ExpressionType.Or:
                    return "|";
                case ExpressionType.OrElse:
                    return "or";
                case ExpressionType.Equal:
                    return "=";
                case ExpressionType.NotEqual:
                    return "!=";
                case ExpressionType.Add:
                    // Only the left operand's type is checked, so string + string becomes SQL
                    // concatenation with ||.
                    if (expr.Left.Type == typeof(string))
                    {
                        return "||";
                    }
                    return "+";
                case ExpressionType.Subtract:
                    return "-";
                case ExpressionType.Multiply:
                    return "*";
                case ExpressionType.Divide:
                    return "/";
                case ExpressionType.Modulo:
                    return "%";
                default:
                    // Node types such as Power, ExclusiveOr or Coalesce end up here.
                    throw new ExpressionCompilerException($"Cannot get SQL for: node type = {expr.NodeType}");
            }
        }

        private static ExpressionCompileResult _compileExpression(UnaryExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // Converts a compiled value to the Convert node's target type. A nullable target is
            // unwrapped to its underlying type, and null stays null. A value that is not
            // IConvertible is returned unchanged.
            object _convert_to(object obj, Type t)
            {
                var nonnullabletype = Nullable.GetUnderlyingType(t);
                if (nonnullabletype != null)
                {
                    if (obj == null) { return null; }
                    return _convert_to(obj, nonnullabletype);
                }

                try
                {
                    if (obj is IConvertible)
                    {
                        Log.RemoveLater($"Cast from '{obj}' (type: {obj?.GetType().FullName}) to {t?.FullName}");
                        // The conversion uses the current culture, so string-to-number results
                        // depend on it. Only InvalidCastException is caught; FormatException or
                        // OverflowException propagate.
                        return Convert.ChangeType(obj, t, CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        Log.RemoveLater($"Do not cast from '{obj}' (type: {obj?.GetType().FullName}) to {t?.FullName}");
                        return obj;
                    }

                }
                catch (InvalidCastException e)
                {
                    Log.Fatal($"Invalid cast from '{obj}' (type: {obj?.GetType().FullName}) to {t?.FullName}: {e}");
                    return obj;
                }
            }

            if (p.NodeType == ExpressionType.Convert)
            {
                var res = CompileExpression(p.Operand, queryArgs, context);
                var type = p.Type;
                // Only the returned Value is converted. The CommandText and the argument already
                // appended to queryArgs keep the operand's original type, so the bound parameter
                // is not converted.
                return new ExpressionCompileResult(res.CommandText, res.Value == null ? null : _convert_to(res.Value, type));
            }
            else if (p.NodeType == ExpressionType.Not)
            {
                var res = CompileExpression(p.Operand, queryArgs, context);
                var operandValue = res.Value;
                // Only a bool Value is negated, so a parent sees the logical result. The
                // placeholder inside NOT(...) still binds the unnegated value from queryArgs, and
                // SQL NOT applies the negation.
                if (operandValue is bool)
                {
                    var t = (bool)operandValue;
                    operandValue = !t;
                }
                return new ExpressionCompileResult($"NOT({res.CommandText})", operandValue);
            }
            // Other unary nodes, such as Negate or Quote, end up here.
            throw new ExpressionCompilerException($"Cannot compile unary expression: node type = {p.NodeType}");
        }

        private static ExpressionCompileResult _compileExpression(ConstantExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // Every constant, null included, becomes one placeholder and one argument. Its Value
            // is kept so that parents can detect null, read members or convert it.
            queryArgs.Add(p.Value);
            return new ExpressionCompileResult("?", p.Value);
        }

        private static ExpressionCompileResult _compileExpression(NewArrayExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            var sb = string.Empty;
            // Each element is compiled in order and the results are comma-joined in parentheses:
            // new[] { 1, 2, 3 } gives "(?,?,?)" with 1, 2 and 3 appended, a form that fits the
            // right side of IN.
            sb += "(" + p.Expressions.Select(child_expr => CompileExpression(child_expr, queryArgs, context).CommandText).Join(",") + ")";
            return new ExpressionCompileResult(sb);
        }

        private static ExpressionCompileResult _compileExpression(MemberExpression p, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // Check if model member
            if (p.Expression != null && p.Expression.NodeType == ExpressionType.Parameter)
            {
                // A member read directly off the lambda parameter becomes a double-quoted column
                // name from the context and adds no argument.
                var memberName = context.ConvertPropertyNameToColumnName(p.Member.Name);
                return new ExpressionCompileResult($"\"{memberName}\"");
            }

            // Any other member is treated as a captured value. For a static member, p.Expression
            // is null and obj stays null.
            object obj = null;
            if (p.Expression != null)
            {
                var l = new List<object>();
                // The owner is compiled into a throwaway list so that the owning object, such as a
                // closure, never becomes a query argument itself.
                ExpressionCompileResult r = CompileExpression(p.Expression, l, context);
                // A nested column path like s.A.B ends up here, because s.A compiles to column
                // text with no Value. A captured owner that is null ends up here too.
                if (r.Value == null)
                {
                    throw new ExpressionCompilerException($"Member access failed to compile expression: {p.Expression}");
                }
                obj = r.Value;
            }

            var member = obj.GetMemberValue(p.Member);

            // is it an collection type?
            if (member is IEnumerable collection_member && !(member is string))
            {
                var strings = new System.Text.StringBuilder();
                strings.Append("(");
                var comma = "";
                foreach (var i in collection_member)
                {
                    queryArgs.Add(i);
                    strings.Append(comma);
                    strings.Append("?");
                    comma = ",";
                }
                strings.Append(")");

                return new ExpressionCompileResult(strings.ToString(), member);
            }
            else
            {
                // A scalar or null member becomes one placeholder, and its Value lets the binary
                // overload detect null.
                queryArgs.Add(member);
                return new ExpressionCompileResult("?", member);
            }
        }

        private static ExpressionCompileResult _compileExpression(MethodCallExpression call, List<object> queryArgs, IExpressionCompilerContext context)
        {
            // Calls are matched only by method name and argument count, never by declaring type. A
            // static extension call counts its receiver as argument 0, so
            // Enumerable.Contains(list, x) has two arguments while list.Contains(x) has one.
            int num_args = call.Arguments.Count;
            var args = call.Arguments.ToImmutableArray();
            var o = call.Object;
            string res = "";


            if (call.Method.Name == "Like" && num_args == 2)
            { // (a, b) -> (a like b)
                res += "(" + compileArgumentAt(0) + " LIKE " + compileArgumentAt(1) + ")";
            }
            else if (call.Method.Name == "Contains" && num_args == 2)
            { // (a, b) -> (b in a)
                // String concatenation evaluates left to right, so argument 1 is compiled and
                // appended to queryArgs first, matching its position in the text.
                res += "(" + compileArgumentAt(1) + " IN " + compileArgumentAt(0) + ")";
            }

            else if (call.Method.Name == "Contains" && num_args == 1)
            { // Method on object: (a, x => b) -> b is one of a
                if (call.Object != null && call.Object.Type == typeof(string))
                {
                    // A string receiver gives a substring match: s.Name.Contains(x) gives "(name
                    // LIKE ('%' || ? || '%'))" with the name quoted.
                    res += "(" + compileArgument(o) + " LIKE ('%' || " + compileArgumentAt(0) + " || '%'))";
                }
                else
                {
                    // For a captured collection, ids.Contains(s.Id) with two ids gives "(id IN
                    // (?,?))" with the id quoted.
                    res += "(" + compileArgumentAt(0) + " IN " + compileArgument(o) + ")";
                }
            }
            else if (call.Method.Name == "StartsWith" && num_args == 1)
            {
                res += "(" + compileArgument(o) + " LIKE (" + compileArgumentAt(0) + " || '%'))";
            }
            else if (call.Method.Name == "EndsWith" && num_args == 1)
            {
                res += "(" + compileArgument(o) + " LIKE ('%' || " + compileArgumentAt(0) + "))";
            }
            else if (call.Method.Name == "Equals" && num_args == 1)
            {
                res += "(" + compileArgument(o) + " = (" + compileArgumentAt(0) + "))";
            }
            else if (call.Method.Name == "IsEqualTo" && num_args == 2)
            {
                res += "(" + compileArgumentAt(0) + " = " + compileArgumentAt(1) + ")";
            }
            else if (call.Method.Name == "EqualsCollateNocase" && num_args == 2)
            {
                // The collation applies to this comparison only, which makes it case-insensitive.
                res += "(" + compileArgumentAt(0) + " = " + compileArgumentAt(1) + " COLLATE NOCASE)";
            }

            else if (call.Method.Name == "Sql" && num_args == 1)
            {
                // The argument's value is inserted verbatim as SQL text, with no placeholder or
                // argument. A value that can't be read as a constant gives "()".
                res += "(" + argumentValueAt(0)?.ToString() + ")";
            }
            else if (call.Method.Name == "ToLower")
            {
                // Any arguments, such as a culture, are ignored and not compiled.
                res += "(LOWER(" + compileArgument(o) + "))";
            }
            else if (call.Method.Name == "ToUpper")
            {
                res += "(UPPER(" + compileArgument(o) + "))";
            }
            else if (call.Method.Name == "IsNull")
            {
                if (o != null)
                {
                    // The operand is compiled twice, so any placeholders appear twice in the text
                    // and their arguments twice in queryArgs, which keeps the order aligned. Zero
                    // is treated like NULL here.
                    res += "((" + compileArgument(o) + ") IS NULL OR (" + compileArgument(o) + ") = 0)";
                }
                else
                {
                    var firstArg = args.FirstOrDefault();
                    if (firstArg != null)
                    {
                        // Without a receiver, as in a static extension call, the first argument is
                        // the operand.
                        res += "((" + compileArgument(firstArg) + ") IS NULL OR (" + compileArgument(firstArg) + ") = 0)";
                    }
                    else
                    {
                        throw new ExpressionCompilerException($"Method call '{call.Method?.Name}' has unknown parameter: call object is null and there is no first argument. call expression = {call}");
                    }
                }
            }
            else if (call.Method.Name.IsAny("get_HasValue", "IsNotNull"))
            {
                if (o != null)
                {
                    // This mirrors IsNull: the operand is compiled twice, and the value must be
                    // neither NULL nor zero.
                    res += "((" + compileArgument(o) + ") IS NOT NULL AND (" + compileArgument(o) + ") <> 0)";
                }
                else
                {
                    var firstArg = args.FirstOrDefault();
                    if (firstArg != null)
                    {
                        res += "((" + compileArgument(firstArg) + ") IS NOT NULL AND (" + compileArgument(firstArg) + ") <> 0)";
                    }
                    else
                    {
                        throw new ExpressionCompilerException($"Method call '{call.Method?.Name}' has unknown parameter: call object is null and there is no first argument. call expression = {call}");
                    }
                }
            }
            else if (call.Method.Name == "get_Item" && num_args > 0)
            { // collection[i] -> collection(i)
                // An indexed captured value is read and bound as one argument. Otherwise only the
                // index argument is emitted.
                var owner = o == null ? null : CompileExpression(o, new List<object>(), context).Value;
                if (owner != null)
                {
                    // The whole indexer call is compiled into a delegate and run in memory, and
                    // the element it returns is bound as one argument.
                    var element = Expression.Lambda(call).Compile().DynamicInvoke();
                    queryArgs.Add(element);
                    return new ExpressionCompileResult("?", element);
                }
                res += compileArgumentAt(0);
            }
            else if (call.Method.Name == "IsAny" && num_args >= 1)
            { // is a any of (e, f, g, h...) -> a in (e, f, g, h)
                // With exactly two arguments, the second must compile to its own parenthesised
                // list, as a collection or array does: IsAny(s.Id, ids) with two ids gives "(id IN
                // (?,?))" with the id quoted. With one argument, the result is "(X IN ())".
                res += "(" + compileArgumentAt(0) + " IN ";
                if (num_args != 2) { res += "("; } // single values are passed: isany(X, 1, 2, 3) -> X in (?,?,?)
                var comma = "";
                foreach (var arg in args.Skip(1))
                {
                    res += comma;
                    res += compileArgument(arg);
                    comma = ",";
                }

                if (num_args != 2) { res += ")"; } // single values are passed: isany(X, 1, 2, 3) -> X in (?,?,?)
                res += ")";
            }
            else if (call.Method.Name == "IsNone" && num_args >= 1)
            { // is a none of (e, f, g, h...) -> a not in (e, f, g, h)
                // This mirrors IsAny with NOT IN, and has the same two-argument and one-argument
                // cases.
                res += "(" + compileArgumentAt(0) + " NOT IN ";
                if (num_args != 2) { res += "("; } // single values are passed: isnone(X, 1, 2, 3) -> X not in (?,?,?)
                var comma = "";
                foreach (var arg in args.Skip(1))
                {
                    res += comma;
                    res += compileArgument(arg);
                    comma = ",";
                }

                if (num_args != 2) { res += ")"; } // single values are passed: isnone(X, 1, 2, 3) -> X not in (?,?,?)
                res += ")";
            }
            else
            {
                // Any other method becomes a SQL function with its lowercased name, the receiver
                // first and then the arguments: s.Name.Trim() gives trim() around the quoted name
                // column.
                res += call.Method.Name.ToLower() + "(";
                var comma = "";
                if (o != null)
                {
                    res += compileArgument(o);
                    comma = ",";
                }
                foreach (var arg in args)
                {
                    res += comma;
                    res += compileArgument(arg);
                    comma = ",";
                }
                res += ")";
            }
            // Method results carry no Value, so only the indexer path above can feed a parent's
            // null check or member access.
            return new ExpressionCompileResult(res);



            // compiles an expression argument of the call
            string compileArgument(Expression arg)
            {
                // A null argument leaves the text null, and string concatenation renders null as
                // empty.
                string text = null;
                if (arg is Expression arg_e)
                {
                    Log.RemoveLater($"arg_e = {arg_e} ({arg_e?.GetType().Name}), (call: {call?.GetType().Name}, queryArgs: [{queryArgs.Select(i => $"{i?.GetType().Name}: {i}").Join(", ")}])");
                    text = CompileExpression(arg_e, queryArgs, context)?.CommandText;
                    Log.RemoveLater($"=> {text}");
                }
                return text;
            }

            // i-th call argument as an Expression
            string compileArgumentAt(int arg_i)
            {
                // The index is expected to be within range, because each branch checks num_args
                // before calling this.
                Expression arg_e = call.Arguments[arg_i];
                if (arg_e is Expression arg_e_e)
                {
                    return CompileExpression(arg_e_e, queryArgs, context)?.CommandText;
                }
                else
                {
                    Log.Fatal($"The expression is not an {nameof(Expression)}: arg = {arg_e}, arg_i = {arg_i}");
                    return null;
                }
            }

            // i-th call argument as a constant value
            object argumentValueAt(int arg_i)
            {
                // Reads a literal constant, or a field of a constant owner, which is how captured
                // locals appear. Any other shape yields null.
                Expression arg_e = call.Arguments[arg_i];
                if (arg_e is ConstantExpression arg_e_c)
                {
                    return arg_e_c.Value;
                }
                else if (arg_e is MemberExpression arg_e_m)
                {
                    if (arg_e_m.Expression is ConstantExpression e)
                    {
                        return e.Value.GetMemberValue(arg_e_m.Member);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Log.Fatal($"The expression is not a {nameof(ConstantExpression)}: expression = {arg_e}, expression node type = {arg_e?.NodeType}, expression type = {arg_e?.GetType()}");
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Thrown in case of a compiler exception.
    /// </summary>
    public sealed class ExpressionCompilerException : NotSupportedException
    {
        /// <summary>
        /// This type derives from NotSupportedException, so a handler for that type also catches
        /// compile failures.
        /// </summary>
        public ExpressionCompilerException(string message) : base(message)
        {
        }
    }

}
