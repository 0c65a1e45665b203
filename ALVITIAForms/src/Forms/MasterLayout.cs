/*
 * Positions the master page's two parts: a BaseMasterToolbar strip below the status bar padding,
 * and a Grid filling the remaining height. Children of any other type are not laid out, and the
 * whole pass can be switched off with IsLayoutEnabled.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class MasterLayout : Layout<View>
    {
        private readonly IWindowContext _window_context;
        private Wrapper _wrapper => _window_context.Wrapper;

        public bool IsLayoutEnabled { get; set; } = true;


        public MasterLayout( IWindowContext window_context ) : base()
        {
            _window_context = window_context;
        }

        protected override void OnSizeAllocated( double width, double height )
        {
            // Returning before the base call skips the child layout pass that Layout's
            // OnSizeAllocated triggers, so children keep their previous bounds.
            if ( IsLayoutEnabled is false )
                return;
            
            base.OnSizeAllocated( width, height );
        }

        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            // Positions start from 0 rather than from the passed x and y.
            int status_bar_padding = AppStyleBase.StatusBarLayoutPadding( _wrapper );
            int toolbar_height = AppStyleBase.ToolbarHeight;

            foreach ( var child in Children )
            {
                if ( child.IsVisible is false )
                    continue;

                if ( child is BaseMasterToolbar child_toolbar )
                {
                    Rectangle rect = new Rectangle( 0, status_bar_padding, width, toolbar_height );
                    child.Layout( rect );
                }
                else if ( child is Grid )
                {
                    // With a status bar padding of 20, a ToolbarHeight of 50 and a height of 800,
                    // the toolbar spans y 20 to 70 and the grid starts at 70 with height 730.
                    Rectangle rect = new Rectangle( 0, status_bar_padding + toolbar_height, width, height - status_bar_padding - toolbar_height );
                    child.Layout( rect );
                }
            }
        }

        protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
        {
            // A fixed 100 by 100 request whatever the constraints.
            return new SizeRequest( new Size( 100, 100 ) );
        }
    }
}
