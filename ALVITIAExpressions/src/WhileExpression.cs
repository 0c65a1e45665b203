namespace ALVITIA.Expressions
{
    public sealed class WhileExpressionService : BaseExpressionService
    {
        public WhileExpressionService() : base(new[] { "WHILE" })
        { }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        { return new WhileExpression(@operator, source); }
    }

    /// <summary>
    /// WHILE (condition, body): runs the body as long as the condition is true, in one block frame
    /// (the context pushes it), and returns the last non-null body result.
    /// </summary>
    public sealed class WhileExpression : BaseExpression
    {
        public WhileExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            object ret = null;
            while (ExpressionHelper.ToBool(await interpreter.evaluate_param_async(0)))
            {
                var inner_ret = await interpreter.evaluate_param_async(1);
                if (inner_ret != null)
                {
                    ret = inner_ret;
                }
            }
            return ret;
        }
    }
}
