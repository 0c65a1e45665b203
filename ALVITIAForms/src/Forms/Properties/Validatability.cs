namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// How strongly a view takes part in validation. The values are ordered: a view's effective
    /// value is the largest one any scope gives it.
    /// </summary>
    public enum Validatability
    {
        None = 0,
        Never,
        No,
        NotValidatable,
        NotRequired,
        Optional,
        Validatable,
        Enabled,
        IfVisible,
        Validated,
        Required,
        Always,
        Last
    }
}
