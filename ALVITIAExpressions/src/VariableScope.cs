namespace ALVITIA.Expressions
{
    /// <summary>
    /// Where a variable lives (see ExpressionContextBase.SetVariable). DEFAULT is the same value as
    /// INVALID: the scope is taken from where the name already lives, and a new name goes to the
    /// innermost block. A name that starts with a scope's name (e.g. "GLOBALcounter") takes that
    /// scope.
    /// </summary>
    public enum VariableScope
    {
        INVALID,
        DEFAULT = INVALID,
        BLOCK,
        FUNCTION,
        GLOBAL,
        FALLBACK,
        PROCESS,
        SESSION,
        STATIC,
        UNTILSYNC,
        APC,

        /// <summary>
        /// The innermost function frame, like FUNCTION (a page's own expression variables).
        /// </summary>
        LocalFunction,

        /// <summary>
        /// A value the caller hands a rule script (kept with the context's globals).
        /// </summary>
        Value,

        /// <summary>
        /// A variable the rule script may change and the caller reads back (kept with the globals).
        /// </summary>
        Variable,

        /// <summary>
        /// Older names: Local is the innermost function frame; GeneratedColumnValues (rows bound
        /// for a rule) lets the name's usual scope decide, like DEFAULT.
        /// </summary>
        Local = LocalFunction,
        GeneratedColumnValues = DEFAULT,
        /// <summary>
        /// A value a control hands its rule script (TicketIssueControl's issue), like Value.
        /// </summary>
        User = Value,
        /// <summary>
        /// A form control handed to its rule script: reachable from every scope of the script
        /// (like GLOBAL), or only by the rule being applied (like Value).
        /// </summary>
        AccessibleAnywhere = GLOBAL,
        ApplyRules = Value,
        // Values handed to one evaluation of a rule script (RequestOrderlimitRuleRules).
        ScopeOfCall = Value,
    }
}
