namespace ALVITIA.Expressions
{
    /// <summary>
    /// Importance of error log entries; Generic errors are logged at every debug level.
    /// </summary>
    public static class ExpressionErrorId
    {
        public const uint Generic = 0;
    }
}
