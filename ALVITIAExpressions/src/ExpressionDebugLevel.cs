namespace ALVITIA.Expressions
{
    /// <summary>
    /// Debug levels of a context (its DEBUG variable): from INTERPRETER on, every evaluated
    /// parameter is logged.
    /// </summary>
    public static class ExpressionDebugLevel
    {
        public const uint INTERPRETER = 3;
    }
}
