namespace ALVITIA.DatabaseQueries
{
    /// <summary>
    /// A compiled piece of an expression: its SQL text and, where the piece is a value (a
    /// constant or a captured variable, compiled to <c>?</c>), that value.
    /// </summary>
    public sealed class ExpressionCompileResult
    {
        public ExpressionCompileResult(string command_text, object value = null)
        {
            CommandText = command_text;
            Value = value;
        }

        public string CommandText { get; }

        public object Value { get; }

        public override string ToString() => CommandText;
    }
}
