/*
 * Provides the FOREACH operator. The expression converts its first parameter to a dictionary. For
 * each key and value it pushes a stack frame, binds the two named variables in it, evaluates the
 * body (parameter 3) and pops the frame. It returns the last non-null body result, or null for an
 * empty collection.
 */
using static ALVITIA.Expressions.ExpressionInterpreter;
using System.Collections.Immutable;
using System;
using System.Linq;
using ALVITIA;
using System.Threading.Tasks;
using ALVITIA.Expressions.Reflection;


namespace ALVITIA.Expressions
{
    public sealed class ForeachExpressionService : BaseExpressionService
    {
        public ForeachExpressionService() : base(new[] { "FOREACH" })
        { }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        { return new ForeachExpression(@operator, source); }
    }

    public sealed class ForeachExpression : BaseExpression
    {
        public ForeachExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter )
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var collection = await interpreter.evaluate_param_async(0);
            // Parameters 1 and 2 are variable names, read directly or through a variable lookup. A
            // null or empty name falls back to a placeholder, so SetVariable always receives an
            // identifier.
            var var_key = (await ExpressionHelper.GetStringDirectlyOrFromGetVariableAsync(context, exp, 1))?.NullIfEmpty() ?? "MISSING_VARIABLE_NAME_KEY";
            var var_value = (await ExpressionHelper.GetStringDirectlyOrFromGetVariableAsync(context, exp, 2))?.NullIfEmpty() ?? "MISSING_VARIABLE_NAME_VALUE";

            object ret = null;

            foreach (var (key, val) in ExpressionHelper.ToDictionary(collection))
            {
                // A frame is pushed and popped on every iteration. If none is returned, the loop
                // stops and null is returned, discarding earlier results.
                var (frame, pop_frame) = context.DetectAndPushFrame(this);
                if (frame == null)
                {
                    context.AddLog(LogLevel.ERROR, 0, () => "Bug: There should be a stack frame for a foreach expression.");
                    return null;
                }

                ((IFrameWithVariables)frame).SetVariable((Identifier)var_key, key);
                ((IFrameWithVariables)frame).SetVariable((Identifier)var_value, val);

                var inner_ret = await interpreter.evaluate_param_async(3);
                // A null body result does not overwrite an earlier one: results 5, null, 7, null
                // end as 7.
                if (inner_ret != null)
                {
                    ret = inner_ret;
                }

                pop_frame();
            }

            return ret;
        }
    }
}
