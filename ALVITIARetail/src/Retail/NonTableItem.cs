using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// List entry for a value that is not a table row (a rendering, a placeholder, an action view
    /// model); Payload gives the value to code that sees only an Item.
    /// </summary>
    public abstract class NonTableItem : Item
    {
        private readonly object _payload;

        protected NonTableItem(object payload)
        {
            _payload = payload;
        }

        public override object Payload => _payload;
    }
}
