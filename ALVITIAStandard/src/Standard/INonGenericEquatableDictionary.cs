namespace ALVITIA.Standard
{
    /// <summary>
    /// A dictionary compared by content whose entries can be read without knowing its key and
    /// value types.
    /// </summary>
    public interface INonGenericEquatableDictionary
    {
        IEnumerable<(object, object)> Tuples { get; }
    }
}
