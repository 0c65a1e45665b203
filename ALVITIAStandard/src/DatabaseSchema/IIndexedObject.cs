namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// An object whose values expressions can read and write by name beyond its columns (form
    /// entities with their fields). The name's length is passed along so implementations can
    /// switch on it first.
    /// </summary>
    public interface IIndexedObject
    {
        /// <summary>
        /// The prefixes the object's own names carry (e.g. "ticket_issue"), which expressions may
        /// leave out.
        /// </summary>
        System.Collections.Immutable.ImmutableArray<string> PropertyPrefixes { get; }

        bool TryGetPropertyValue(int name_length, string name, out object value);

        /// <summary>
        /// False when the object has no value of that name.
        /// </summary>
        bool SetPropertyValue(int name_length, string name, object value);
    }
}
