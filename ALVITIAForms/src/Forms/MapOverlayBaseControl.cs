/*
 * Base for map overlays: each keeps the window context it was built with, must draw itself onto a
 * Skia canvas, and can opt in to double-click and right-click handling. Each public mouse method
 * calls a protected virtual hook, and every hook returns false until a subclass overrides it. This
 * layout places no children of its own.
 */
namespace ALVITIA.Forms
{
    public abstract class MapOverlayBaseControl : Xamarin.Forms.Layout<Xamarin.Forms.View>, IWindowContextReference
    {
        /// <summary>
        /// Set once in the constructor; _wrapper reads through it on every access, so this must not
        /// be null when _wrapper is used.
        /// </summary>
        protected readonly IWindowContext _window_context;
        protected Wrapper _wrapper
        {
            get
            {
                return _window_context.Wrapper;
            }
        }

        protected MapOverlayBaseControl( IWindowContext window_context )
        {
            _window_context = window_context;
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IWindowContextReference.
        /// </summary>
        IWindowContext IWindowContextReference.GetWindowContext()
        {
            return _window_context;
        }

        public bool CanHandleMouseLeftDoubleClick()
        {
            return _canHandleMouseLeftDoubleClick();
        }

        protected virtual bool _canHandleMouseLeftDoubleClick()
        {
            return false;
        }

        public bool CanHandleMouseRightClick()
        {
            return _canHandleMouseRightClick();
        }

        protected virtual bool _canHandleMouseRightClick()
        {
            return false;
        }

        /// <summary>
        /// Forwards to the left double-click hook, so subclasses override
        /// _handleMouseLeftDoubleClick.
        /// </summary>
        public bool HandleMouseDoubleClick( ALVITIA.Skia.DrawPoint p )
        {
            return _handleMouseLeftDoubleClick( p );
        }

        protected virtual bool _handleMouseLeftDoubleClick( ALVITIA.Skia.DrawPoint p )
        {
            return false;
        }

        public bool HandleMouseRightClick( ALVITIA.Skia.DrawPoint p )
        {
            return _handleMouseRightClick( p );
        }

        protected virtual bool _handleMouseRightClick( ALVITIA.Skia.DrawPoint p )
        {
            return false;
        }

        public abstract void DrawWithSkia( ALVITIA.Skia.ICanvas canvas, ALVITIA.Skia.DrawInfo draw_info, ALVITIA.Skia.DrawRect bounds );

        /// <summary>
        /// Left empty, so any child views of an overlay keep whatever bounds they already have.
        /// </summary>
        protected override void LayoutChildren( double x, double y, double width, double height )
        {
        }
    }
}
