/*
 * Declares three debug output styles: DEFAULT (0), SHORT (1) and LONG (2).
 */
namespace ALVITIA.Expressions
{
    public enum DebugOutputFormatStyle
    {
        DEFAULT,
        SHORT,
        LONG
    }
}
