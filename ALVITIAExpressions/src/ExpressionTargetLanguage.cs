/*
 * Declares target languages whose aliases share values: DEFAULT, NONE and NULL equal UNKNOWN,
 * Pseudo equals PARSABLE and CSharp equals PSEUDO_CSHARP.
 */
namespace ALVITIA.Expressions
{
    public enum ExpressionTargetLanguage
    {
        UNKNOWN,
        DEFAULT = UNKNOWN,
        NONE = UNKNOWN,
        NULL = UNKNOWN,
        EVALUATION,
        SQL,
        PARSABLE,
        Pseudo = PARSABLE,
        PSEUDO_CSHARP,
        CSharp = PSEUDO_CSHARP,
        PSEUDO_PHP
    }
}
