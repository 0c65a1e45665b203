namespace ALVITIA.Expressions
{
    /// <summary>
    /// A frame that holds variables of its own.
    /// </summary>
    public interface IFrameWithVariables
    {
        void SetVariable(Identifier name, object value);
        bool TryGetVariable(Identifier name, out object ret);
        bool HasVariable(Identifier name);
    }
}
