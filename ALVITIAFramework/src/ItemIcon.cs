using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The icon of a list entry (ItemLayoutBuilder.AddIcon); its font icon is set per row.
    /// </summary>
    public sealed class ItemIcon : IconControl
    {
        public ItemIcon(IWindowContext window_context) : base(window_context)
        {
            SizeRequest = 32;
        }
    }
}
