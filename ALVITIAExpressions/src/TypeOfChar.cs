namespace ALVITIA.Expressions
{
    /// <summary>
    /// Class of a source character for the tokenizer; a token ends where the class changes.
    /// </summary>
    public enum TypeOfChar
    {
        None,
        NewLineCharacter,
        EscapeCharacter,
        StringDelimiterCharacter,
        IdentifierCharacter,
        SeparatorCharacter,
        CallOpenCharacter,
        CallCloseCharacter,
        SpaceCharacter,
        OperatorCharacter,
    }
}
