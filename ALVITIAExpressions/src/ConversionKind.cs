/*
 * Declares six named conversion outcomes, numbered 0 to 5 in declaration order.
 */
namespace ALVITIA.Expressions
{
    public enum ConversionKind
    {
        NONE, 
        DEFAULT_VALUE,
        VALUE_CHANGED,
        OBJECT_REF_CHANGED,
        OBJECT_WRAPPED,
        FAILURE,
    }
}
