using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// List entry for a table row; the list's cell for it is chosen by TableItem of T.
    /// </summary>
    public class TableItem<T> : Item
    {
        public TableItem(T row) : base(row)
        {
        }

        public new T Payload => (T)base.Payload;
    }
}
