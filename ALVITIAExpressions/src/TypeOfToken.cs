namespace ALVITIA.Expressions
{
    /// <summary>
    /// Kind of a token. A token read from the source starts as Unknown (empty Unknown tokens are
    /// dropped); a token the tokenizer inserts is None; a string literal keeps its text as written;
    /// an operator is an infix operator the tree builder places.
    /// </summary>
    public enum TypeOfToken
    {
        Unknown,
        None,
        String,
        Operator,
    }
}
