namespace ALVITIA.Expressions
{
    /// <summary>
    /// Where a variable lives (see ExpressionContextBase.SetVariable). A name that starts with a
    /// scope's name (e.g. "GLOBALcounter") takes that scope.
    /// </summary>
    public enum VariableScope
    {
        DEFAULT,
        INVALID,
        BLOCK,
        FUNCTION,
        GLOBAL,
        FALLBACK,
        PROCESS,
        SESSION,
        STATIC,
        UNTILSYNC,
        APC,
    }
}
