/*
 * Lays out a dialog's children and reserves a band of toolbar height at the top whenever a
 * DialogToolbar is among them; the other children fill the rest. GetAdditionalSpaceRequirements
 * reports that same band so callers can size around it.
 */
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DialogContainerLayout : Layout<View>
    {
        private readonly IWindowContext _window_context;
        private Wrapper _wrapper => _window_context.Wrapper;

        public DialogContainerLayout( IWindowContext window_context )
        {
            _window_context = window_context;
        }

        public bool IsCompact { get; set; }


        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height );
        }

        
        /// <summary>
        /// Returns only a height: ToolbarHeight when any DialogToolbar child exists, visible or
        /// not, and zero otherwise, matching the offset LayoutChildren applies.
        /// </summary>
        public Size GetAdditionalSpaceRequirements()
        {
            var toolbar_height = AppStyleBase.ToolbarHeight;
            if ( Children.OfType<DialogToolbar>().Any() )
                return new Size( 0, toolbar_height );
            else
                return new Size( 0, 0 );
        }

        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            var toolbar_height = AppStyleBase.ToolbarHeight;
            // The band is reserved even when the toolbar is invisible. Every visible non-toolbar
            // child gets the same rectangle below it, so those children overlap rather than stack.
            // With y 0, height 600 and a ToolbarHeight of 50, content gets y 50 and height 550.
            if ( Children.OfType<DialogToolbar>().Any() )
            {
                foreach ( var child in Children )
                {
                    if ( child.IsVisible is false )
                        continue;

                    if ( child is DialogToolbar child_toolbar )
                    {
                        Rectangle rect = new Rectangle( x, y, width, toolbar_height );
                        child.Layout( rect );
                    }
                    else
                    {
                        Rectangle rect = new Rectangle( x, y + toolbar_height, width, height - toolbar_height );
                        child.Layout( rect );
                    }
                }
            }
            else
            {
                foreach ( var child in Children )
                {
                    if ( child.IsVisible is false )
                        continue;

                    Rectangle rect = new Rectangle( x, y, width, height );
                    child.Layout( rect );
                }
            }
        }

        protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
        {
            // Reports a fixed 5 by 5 request whatever the constraints, so the size allocated by
            // the parent, not this measurement, decides the final bounds.
            return new SizeRequest( new Size( 5, 5 ) );
        }
    }
}
