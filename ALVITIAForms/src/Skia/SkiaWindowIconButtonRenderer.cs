/*
 * Makes an invisible click target for a window caption button: _draw paints nothing and the
 * desired size is fixed at 200 by the base element height. On left release the element's
 * ClickedCommand runs with the element as its parameter; without a command, the kind of the linked
 * WindowIconControl picks close, minimize or restore-or-maximize on the Skia window. Drag and
 * wheel purposes are not hit-tested.
 */
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Skia;
using System.Windows.Input;

namespace ALVITIA.Skia {
    public class SkiaWindowIconButtonRenderer : SkiaVisualElementRenderer<WindowIconButton> {

        public SkiaWindowIconButtonRenderer( SkiaPlatform platform, WindowIconButton element ) : base( platform, element ) {
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            return new Size( 200, AppStyleBase.BaseElementHeight );
        }

        protected override bool _canHitTest( HitTestPurposeKind purpose ) {
            if ( purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG ||
                 purpose == HitTestPurposeKind.WHEEL ) {
                return false;
            } else {
                return true;
            }
        }

        protected override bool _handleMouseLeftDown( DrawPoint p ) {
            return true;
        }

        protected override bool _handleMouseLeftUp( DrawPoint p ) {
            // A set command replaces the built-in window action completely.
            ICommand cmd = Element.ClickedCommand;
            if ( cmd != null ) {
                cmd.Execute( Element );
            } else {
                // Kinds not listed here make a release do nothing.
                switch ( Element.WindowIconControl.Kind ) {
                    case WindowIconControlKind.CLOSE:
                        _platform.SkiaWindow.SendWindowClose();
                        break;
                    case WindowIconControlKind.MIN:
                        _platform.SkiaWindow.SendWindowMinimize();
                        break;
                    case WindowIconControlKind.RESTORE_OR_MAX:
                        _platform.SkiaWindow.SendWindowRestoreOrMaximize();
                        break;
                }
            }
            return true;
        }

    }

}
