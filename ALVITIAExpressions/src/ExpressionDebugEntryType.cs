namespace ALVITIA.Expressions
{
    /// <summary>
    /// Importance of debug log entries by what they report.
    /// </summary>
    public static class ExpressionDebugEntryType
    {
        public const uint VARIABLE_SET = 3;
    }
}
