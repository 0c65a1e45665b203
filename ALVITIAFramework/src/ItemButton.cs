using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A button of a list entry (ItemLayoutBuilder.AddButton). A click asks the list page for the
    /// custom action of the button's type on the entry the cell shows.
    /// </summary>
    public sealed class ItemButton : IconButton
    {
        public ItemButton(IWindowContext window_context, string type) : base(window_context)
        {
            Type = type;
            ClickedCommand = new Command(() => (this.GetPage() as ListPage)?.SendCustomValue(Type, BindingContext as Item));
        }

        public string Type { get; }
    }
}
