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

        /// <summary>
        /// An entry whose cell shows texts worked out beforehand: the row's text, its status title,
        /// an image and the key of the notification group it belongs to, kept as the item's
        /// parameters of those names (null ones are left out).
        /// </summary>
        public TableItem(T row, string text, string status_title, object image, string notification_group_key) : base(row)
        {
            foreach (var (name, value) in new (string, object)[] { (nameof(text), text), (nameof(status_title), status_title), (nameof(image), image), (nameof(notification_group_key), notification_group_key) })
            {
                if (value != null)
                {
                    Params[name] = value;
                }
            }
        }

        public new T Payload => (T)base.Payload;
    }
}
