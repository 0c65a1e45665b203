namespace ALVITIA.Expressions
{
    /// <summary>
    /// A frame the context pushes while an expression runs (function or block).
    /// </summary>
    public interface IFrame
    {
        string ToString(int indent);
    }
}
