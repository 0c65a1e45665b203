namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Why a validation pass runs. The upper-case names are the framework's own; the others are
    /// the names the app code uses for the same occasions.
    /// </summary>
    public enum ValidationReason
    {
        UNKNOWN = 0,
        INITIAL,
        CHANGED,
        CHANGED_INCOMPLETE,
        Load = INITIAL,
        Changed = CHANGED,
        ValueParsed = CHANGED,
        UserInteraction = CHANGED,
        Completed,
        FocusLost,
        Programmatic
    }
}
