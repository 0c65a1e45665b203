/*
 * Provides a wide, tappable group header for postools. Its content is a PostoolHeaderItemLayout
 * built with the header's window context.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class PostoolHeaderLayout : GroupedHeaderLayout<PostoolModel>
    {
        public PostoolHeaderLayout(IWindowContext window_context) : base(window_context)
        {
            // Taps anywhere on the header run TapCommand.
            this.GestureRecognizers.Add(new TapGestureRecognizer() { Command = TapCommand });
            this.Type = HeaderCellType.Wide;
        }

        protected override View _createContent()
        {
            return new PostoolHeaderItemLayout(this._window_context);
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {

        }
    }
}
