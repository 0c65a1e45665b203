/*
 * Renders a single-line editable text field whose text, caret and input handling live in a
 * TextEditor; the renderer supplies bounds, focus and event forwarding. The editor is given this
 * renderer as its ITextEditorRenderer so it can ask for the text area size, request a redraw or
 * drop focus. Editing is started by focus or a left press and stopped by unfocus or removal; start
 * and stop guard themselves, so repeated calls do nothing. Each draw clips to the bounds and lays
 * the editor out 10 px in from the left and right edges.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaTextEditControlRenderer : SkiaVisualElementRenderer<TextEditControl>, ITextEditorRenderer {

        private static float PADDING_X = 10;

        private readonly TextEditor _editor;

        public SkiaTextEditControlRenderer( SkiaPlatform platform, TextEditControl element ) : base( platform, element ) {
            // Tail truncation keeps the text on one line.
            _editor = new TextEditor( this, Element, _textpaint_default, LineBreakMode.TailTruncation, true, true );
            _invalidating_properties.AddRange( new[] { "IsValid", "IsValidatable", "Text" } );
        }

        protected override void _elementPropertyChanged( System.ComponentModel.PropertyChangedEventArgs e ) {
            base._elementPropertyChanged( e );
            // The base handling runs first; the editor only receives the property name and has to
            // read the value itself.
            _editor.SendElementPropertyChanged( e.PropertyName );
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            canvas.Save();
            // Clipping confines everything the editor paints to the control's bounds.
            canvas.ClipRect( bounds );
            TextPaint paint = _textpaint_default;
            DrawRect bounds2 = bounds;
            bounds2.Inflate( -PADDING_X, 0 );
            // For bounds at 0,0 sized 200 by 30 the editor is sized 180 by 30 and drawn from 10,0,
            // while Draw still gets the full bounds.
            _editor.EnsureSize( bounds2.Size );
            _editor.Draw( canvas, bounds, bounds2.Location );
            canvas.Restore();
        }

        DrawSize ITextEditorRenderer.GetTextSize() {
            // Uses the bounds of the last draw minus both paddings: 200 wide gives 180.
            return _bounds_previous_draw.Size - new DrawSize( PADDING_X * 2, 0 );
        }

        void ITextEditorRenderer.SendScheduleSkiaInvalidation() {
            SendScheduleSkiaInvalidation();
        }

        void ITextEditorRenderer.SendUnfocus() {
            SendUnfocus();
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            // The desired size is the editor's content size, so the field grows with its text.
            return _editor.GetContentSize().ToFormsSize();
        }

        protected override bool _isFocusableInputElement() {
            return true;
        }

        protected override bool _canHitTest( HitTestPurposeKind purpose ) {
            if ( purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG ||
                 purpose == HitTestPurposeKind.WHEEL )
            {
                return false;
            } else {
                return true;
            }
        }

        protected override bool _handleMouseLeftDown( DrawPoint p ) {
            // Editing is switched on before the press reaches the editor, so the editor is already
            // editing when it sees the click.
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
            // Ends editing when the renderer is removed, so the editor is not left editing.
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
            // The editor is stopped before the flags are cleared.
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
            if ( _editor == null ) {
                return false;
            }
            return _editor.HandleKeyDown( key );
        }

        protected override bool _handleKeyUp( SkiaKey key ) {
            if ( _editor == null ) {
                return false;
            }
            return _editor.HandleKeyUp( key );
        }

        protected override bool _handleTextInput( string text ) {
            if ( _editor == null ) {
                return false;
            }
            return _editor.HandleTextInput( text );
        }

        protected override bool _handleMouseDragStart( DrawPoint p ) {
            // With no editor, drags are reported as not handled.
            return _editor?.HandleMouseDragStart( p ) ?? false;
        }

        protected override bool _handleMouseDragMove( SkiaDragEventArgs e ) {
            return _editor?.HandleMouseDragMove( e ) ?? false;
        }

        protected override bool _handleMouseDragCancel( SkiaDragEventArgs e ) {
            return _editor?.HandleMouseDragCancel( e ) ?? false;
        }

        protected override bool _handleMouseDragStop( SkiaDragEventArgs e ) {
            return _editor?.HandleMouseDragStop( e ) ?? false;
        }

    }

}
