using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The image of a list entry (ItemLayoutBuilder.AddImage); its resource is set per row.
    /// </summary>
    public sealed class ItemImage : ImageControl
    {
        public ItemImage(IWindowContext window_context) : base(window_context)
        {
            WidthRequest = 48;
            HeightRequest = 48;
        }
    }
}
