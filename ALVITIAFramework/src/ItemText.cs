/*
 * Text control for list item layouts that starts with word wrapping as its line break mode.
 */
using ALVITIA.Framework;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class ItemText : TextControl
    {
        #region Init

        public ItemText(IWindowContext window_context)
            : base(window_context)
        {
            LineBreakMode = LineBreakMode.WordWrap;
        }

        #endregion //Init
    }

}
