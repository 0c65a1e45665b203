namespace ALVITIA.Expressions
{
    /// <summary>
    /// Options of a variable write; FORCE_NEW writes to the innermost block frame even when an
    /// outer block frame already holds the name.
    /// </summary>
    public struct VariableAccessOptions
    {
        public bool FORCE_NEW { get; set; }
    }
}
