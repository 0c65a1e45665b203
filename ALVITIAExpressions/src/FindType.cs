/*
 * Provides the FINDTYPE operator. The service registers the operator name and creates the
 * expression. The expression evaluates its single parameter, resolves it to a type through
 * ExpressionHelper.ToType and returns that type wrapped by ExpressionReflectionType.Get.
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
    /// <summary>
    /// service factory for FINDTYPE expression
    /// </summary>
    public sealed class FindTypeExpressionService : BaseExpressionService
    {
        /// <summary>
        /// Passes the one operator name this factory answers to.
        /// </summary>
        public FindTypeExpressionService() : base(new[] { "FINDTYPE" })
        { }

        /// <summary>
        /// create a FINDTYPE expression
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        { return new FindTypeExpression(@operator, source); }
    }

    /// <summary>
    /// expression for FINDTYPE
    /// </summary>
    public sealed class FindTypeExpression : BaseExpression
    {
        public FindTypeExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var param_type1 = await interpreter.evaluate_param_async(0);

            // ToType yields a sequence of matches and only the first is used. When there is no
            // match, the default null is passed on to ExpressionReflectionType.Get.
            return ExpressionReflectionType.Get(ExpressionHelper.ToType(context, param_type1).FirstOrDefault());
        }
    }
}
