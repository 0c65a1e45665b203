namespace ALVITIA.Framework
{
    /// <summary>
    /// List entry for a value of type T that is not a table row; the list's cell for it is chosen
    /// by NonTableItem of T.
    /// </summary>
    public class NonTableItem<T> : NonTableItem
    {
        public NonTableItem(T payload)
            : base(payload)
        {
        }

        public new T Payload => (T)base.Payload;
    }
}
