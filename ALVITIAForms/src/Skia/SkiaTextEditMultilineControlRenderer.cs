/*
 * Renders a multi-line editable text area: a TextEditor with character wrap handles the text, and
 * a SkiaScrollVertical scrolls it vertically. Each draw sets the scroll range from the editor's
 * content height, draws the scrollbar, shifts the editor's origin by the scroll offset and then
 * insets it 10 px on each side. Wheel and hover go only to the scroll helper; drag start, move and
 * stop go first to the helper and reach the editor only when the helper declines, while cancel
 * goes to both. Focus, removal and editing state work as in the single-line editor.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaTextEditMultilineControlRenderer : SkiaVisualElementRenderer<TextEditMultilineControl>, ITextEditorRenderer {

        private static float PADDING_X = 10;

        private readonly TextEditor _editor;
        private readonly SkiaScrollVertical _scroll;

        public SkiaTextEditMultilineControlRenderer( SkiaPlatform platform, TextEditMultilineControl element ) : base( platform, element ) {
            // Character wrap breaks long lines at any character, so the editor grows in height and
            // the scroll helper handles the overflow.
            _editor = new TextEditor( this, Element, _textpaint_default, LineBreakMode.CharacterWrap, true, true );
            _scroll = new SkiaScrollVertical( this, true, false, true );
            _invalidating_properties.AddRange( new[] { "IsValid", "IsValidatable", "Text" } );
        }

        protected override void _elementPropertyChanged( System.ComponentModel.PropertyChangedEventArgs e ) {
            base._elementPropertyChanged( e );
            _editor.SendElementPropertyChanged( e.PropertyName );
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            canvas.Save();
            canvas.ClipRect( bounds );
            // Width is fixed to the view, so only the height can exceed it: content 500 high in a
            // view 200 high leaves 300 to scroll.
            DrawSize contentsize = new DrawSize(bounds.Width, _editor.GetContentSize().Height);
            _scroll.SetBounds( bounds, contentsize );
            _scroll.DrawScrollBar( canvas, bounds );
            TextPaint paint = _textpaint_default;
            DrawRect bounds2 = bounds;
            // The return value is ignored, so the editor is drawn at any offset; the clip above
            // cuts off what lies outside the view.
            _scroll.ApplyOffset( ref bounds2, false );
            bounds2.Inflate( -PADDING_X, 0 );
            _editor.EnsureSize( bounds2.Size );
            // Draw receives the unshifted view bounds plus the scrolled, padded origin; scrolled
            // down by 120 in bounds at 0,0, the origin is 10,-120 if the offset is -120.
            _editor.Draw( canvas, bounds, bounds2.Location );
            canvas.Restore();
        }

        DrawSize ITextEditorRenderer.GetTextSize() {
            // Based on the last drawn size and ignoring the scroll offset: 300 wide gives 280,
            // whatever the content height.
            return _bounds_previous_draw.Size - new DrawSize( PADDING_X * 2, 0 );
        }

        void ITextEditorRenderer.SendScheduleSkiaInvalidation() {
            SendScheduleSkiaInvalidation();
        }

        void ITextEditorRenderer.SendUnfocus() {
            SendUnfocus();
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            return _editor.GetContentSize().ToFormsSize();
        }

        protected override bool _isFocusableInputElement() {
            return true;
        }

        protected override bool _canHitTest( HitTestPurposeKind purpose ) {
            // Every purpose is hit-testable here, unlike the single-line field, so the area also
            // takes wheel and drag.
            return true;
        }

        protected override bool _handleMouseLeftDown( DrawPoint p ) {
            if ( !_is_editing ) {
                _startEditing();
            }
            _editor?.HandleMouseLeftDown( p );
            return true;
        }

        protected override bool _handleMouseLeftUp( DrawPoint p ) {
            return true;
        }

        protected override void _onRemoved() {
            _stopEditing();
        }

        private void _startEditing() {
            if ( _is_editing ) {
                return;
            }
            _is_editing = true;
            _has_focus = true;
            _editor.StartEditing();
        }

        private void _stopEditing() {
            if ( !_is_editing ) {
                return;
            }
            _editor.StopEditing();
            _is_editing = false;
            _has_focus = false;
        }

        protected override void _handleFocus() {
            _startEditing();
        }

        protected override void _handleUnfocus() {
            _stopEditing();
        }

        protected override bool _handleKeyDown( SkiaKey key ) {
            return _editor.HandleKeyDown( key );
        }

        protected override bool _handleKeyUp( SkiaKey key ) {
            return _editor.HandleKeyUp( key );
        }

        protected override bool _handleTextInput( string text ) {
            return _editor.HandleTextInput( text );
        }

        protected override void _handleHover( DrawPoint p, bool value ) {
            _scroll.HandleHover( p, value );
        }

        protected override bool _handleMouseWheel( DrawPoint p, int delta ) {
            return _scroll.HandleMouseWheel( p, delta );
        }

        protected override bool _handleMouseDragStart( DrawPoint p ) {
            // The scroll helper gets the first chance, for example a drag on the scrollbar; the
            // editor only gets drags the helper declines.
            if ( !_scroll.HandleMouseDragStart( p ) ) {
                return _editor?.HandleMouseDragStart( p ) ?? false;
            }
            return true;
        }

        protected override bool _handleMouseDragMove( SkiaDragEventArgs e ) {
            if ( !_scroll.HandleMouseDragMove( e ) ) {
                return _editor?.HandleMouseDragMove( e ) ?? false;
            }
            return true;
        }

        protected override bool _handleMouseDragCancel( SkiaDragEventArgs e ) {
            // Both are cancelled so neither keeps a half-finished drag; only the editor's result
            // is returned.
            _scroll.HandleMouseDragCancel( e );
            return _editor?.HandleMouseDragCancel( e ) ?? false;
        }

        protected override bool _handleMouseDragStop( SkiaDragEventArgs e ) {
            // Mirrors drag start: a drag the helper took is finished by the helper.
            if ( !_scroll.HandleMouseDragStop( e ) ) {
                return _editor?.HandleMouseDragStop( e ) ?? false;
            }
            return true;
        }

    }

}
