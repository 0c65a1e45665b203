namespace ALVITIA.Expressions
{
    /// <summary>
    /// The output form an expression is rendered into.
    /// </summary>
    public enum ExpressionTargetLanguage
    {
        UNKNOWN,
        EVALUATION,
        SQL,
        PARSABLE,
        PSEUDO_CSHARP,
        PSEUDO_PHP
    }
}
