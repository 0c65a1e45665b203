/*
 * Renders a ScrollView by drawing nothing of its own and placing its child renderers, clipped and
 * shifted by a SkiaScrollVertical helper. On every draw the content size is measured from the
 * children, handed to the helper with the view bounds, the scrollbar is drawn, and the resulting
 * offset is reported back to the element. Wheel, drag and hover input goes to the helper. Scroll
 * requests from the element are turned into the helper's 0..1 position using the sizes from the
 * last draw.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Skia {

    public class SkiaScrollViewRenderer : SkiaVisualElementRenderer<ScrollView> {

        private readonly SkiaScrollVertical _scroll;

        public SkiaScrollViewRenderer( SkiaPlatform platform, ScrollView element ) : base( platform, element ) {
            _scroll = new SkiaScrollVertical( this, true, true, true );
            _scroll.ApplyScrollbarPadding( element );
            element.ScrollToRequested += _handleScrollToRequested;
        }

        /// <summary>
        /// Scrolls at once (no animation) to the requested offset, in the range the last drawn
        /// frame had, and tells the element that the scroll has finished.
        /// </summary>
        private void _handleScrollToRequested( object sender, ScrollToRequestedEventArgs e ) {
            // Element mode asks the element for the target's scroll position; any other mode uses
            // the requested ScrollY as is.
            double y = e.Mode == ScrollToMode.Element
                ? ((IScrollViewController)Element).GetScrollPositionForElement( (VisualElement)e.Element, e.Position ).Y
                : e.ScrollY;
            double overflow = _scroll.ContentSize.Height - _scroll.ViewBounds.Height;
            // The position is a fraction of the scrollable overflow: content 1000 high in a view
            // 400 high gives overflow 600, so y 300 sets 0.5. When the content fits, overflow is 0
            // or less and the position is forced to 0 instead of dividing by it.
            _scroll.SetPosition( overflow > 0 ? Math.Clamp( y / overflow, 0, 1 ) : 0 );
            SendScheduleSkiaInvalidation();
            ((IScrollViewController)Element).SendScrollFinished();
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
        }

        protected override void _drawChildren( ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds ) {
            // Measured on each draw so the scroll range follows any change in the children's
            // layout.
            DrawSize content_size = _measureContentSize();
            _scroll.SetBounds( view_bounds, content_size );
            if ( SkiaPlatform.IS_DEBUG ) {
                canvas.DrawRectFill( view_bounds, Color.LightSalmon );
                canvas.DrawRectStroke( view_bounds, Color.Red, 1 );
            }
            // Drawn before the clip is set up, so ClipRect below does not apply to the scrollbar.
            _scroll.DrawScrollBar( canvas, view_bounds );
            canvas.Save();
            canvas.ClipRect( view_bounds );
            DrawPoint scrolloffset = _scroll.GetScrollOffset();
            // The element gets the scroll offset with both signs flipped.
            Element.SetScrolledPosition( -scrolloffset.X, -scrolloffset.Y );
            foreach ( SkiaBaseRenderer renderer in _child_renderers ) {
                IElementModel model = renderer.Model;
                DrawRect child_bounds = model.Bounds.ToDrawRect();
                // Model bounds are relative to this view, so they are moved to the view's origin
                // and then by the child's translation before scrolling is applied.
                child_bounds.Offset( view_bounds.Left, view_bounds.Top );
                child_bounds.Offset( (float)model.TranslationX, (float)model.TranslationY );
                // Only children for which the helper's ApplyOffset returns true are drawn, and
                // only those contribute a deferred draw.
                if ( _scroll.ApplyOffset( ref child_bounds, false ) ) {
                    renderer.SendDraw( canvas, draw_info, child_bounds );
                    Action deferred_draw_func = renderer.GetDeferredDrawFunc();
                    if ( deferred_draw_func != null ) {
                        // Deferred draws are collected into _deferred_draw_func rather than run
                        // here, so they happen after this pass.
                        _deferred_draw_func += deferred_draw_func;
                    }
                }
            }
            canvas.Restore();
        }

        protected override bool _getChildrenClippedToBounds() {
            return false;
        }

        /// <summary>
        /// Content size is the largest right and bottom edge of any child, translation included,
        /// measured from 0,0; with no children it stays 0 by 0. A child at x 20 that is 100 wide
        /// and one at x 0 that is 80 wide give width 120.
        /// </summary>
        private DrawSize _measureContentSize() {
            DrawSize size = new DrawSize();
            foreach ( SkiaBaseRenderer renderer in _child_renderers ) {
                IElementModel model = renderer.Model;
                DrawRect child_bounds = model.Bounds.ToDrawRect();
                child_bounds.Offset( (float)model.TranslationX, (float)model.TranslationY );
                if ( child_bounds.Bottom > size.Height ) {
                    size.Height = child_bounds.Bottom;
                }
                if ( child_bounds.Right > size.Width ) {
                    size.Width = child_bounds.Right;
                }
            }
            return size;
        }

        protected override bool _canHitTest( HitTestPurposeKind purpose ) {
            return true;
        }

        protected override void _doHitTestChildren( IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth ) {
            // Children are only hit-tested inside the area drawn last time, so a child scrolled
            // outside the view cannot take input.
            if ( _bounds_previous_draw.Contains( p ) ) {
                base._doHitTestChildren( purposes, p, res, depth );
            }
        }

        /// <summary>
        /// Drag and wheel are taken over the whole view so it can scroll anywhere; other purposes
        /// are taken only on the scrollbar, leaving clicks for the children.
        /// </summary>
        protected override bool _checkHitTest( HitTestPurposeKind purpose, DrawPoint p ) {
            if ( purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG ||
                 purpose == HitTestPurposeKind.WHEEL )
            {
                return _bounds_previous_draw.Contains( p );
            } else {
                return _scroll.ScrollbarAreaBounds.Contains( p );
            }
        }

        protected override bool _handleMouseWheel( DrawPoint p, int delta ) {
            return _scroll.HandleMouseWheel( p, delta );
        }

        protected override bool _handleMouseDragStart( DrawPoint p ) {
            // Always reports the drag as handled, whatever the helper does with it.
            _scroll.HandleMouseDragStart( p );
            return true;
        }

        protected override bool _handleMouseDragMove( SkiaDragEventArgs e ) {
            return _scroll.HandleMouseDragMove( e );
        }

        protected override bool _handleMouseDragStop( SkiaDragEventArgs e ) {
            return _scroll.HandleMouseDragStop( e );
        }

        protected override void _handleHover( DrawPoint p, bool value ) {
            _scroll.HandleHover( p, value );
        }

    }
}
