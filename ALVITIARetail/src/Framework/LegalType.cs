namespace ALVITIA.Framework
{
    /// <summary>
    /// Kinds of legal documents (column legal_type, the lower-case name).
    /// </summary>
    public enum LegalType
    {
        PRIVACY,
        IMPRINT,
    }
}
