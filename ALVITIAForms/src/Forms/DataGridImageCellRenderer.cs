/*
 * Draws an image cell's picture through a memory handler that loads the image and returns a
 * drawable when ready. Handlers live in a static map keyed by the image identifier, so all image
 * cells showing the same resource share one handler. The renderer also colours the background by
 * validity, selection and a per-row column colour. It turns mouse input into cell selection, a
 * click and right-click forwarding.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridImageCellRenderer : DataGridBaseCellRenderer<DataGridImageCell>
    {
        public DataGridImageCellRenderer(SkiaPlatform platform, DataGridImageCell element) : base(platform, element)
        {
            // Setting the flag here makes the first draw load sources, since loading needs the
            // canvas's image factory, which only _draw has.
            _update_sources_scheduled = true;
        }

        /// <summary>
        /// Static and keyed by GetIdentifier, so it is shared by every renderer of this type and
        /// entries are added, never removed here.
        /// </summary>
        private static Dictionary<string, SkiaImageMemoryHandler> _memories = new Dictionary<string, SkiaImageMemoryHandler>();

        private SkiaImageMemoryHandler _memory;
        private bool _update_sources_scheduled;
        private ImageResource _image_cached;
        private void _updateSources(ICanvas canvas)
        {
            _disable();
            if (_image_cached != null)
            {
                ImmutableArray<ImageResource> sources = new ImageResource[] { _image_cached }.Where(s => s != null).ToImmutableArray();
                string id = _image_cached.GetIdentifier();
                // When another cell already created a handler for this identifier, it is reused
                // and no new load starts.
                if (!_memories.TryGetValue(id, out _memory))
                {
                    _memory = new SkiaImageMemoryHandler
                    (
                        _wrapper,
                        canvas.GetImageFactory()
                    )
                    {
                        Sources = sources,
                        ImageUpdatedCommand = new Command(() =>
                        {
                            // The repaint request is posted to the main thread, whichever thread
                            // runs the command.
                            Device.BeginInvokeOnMainThread(() => SendScheduleSkiaInvalidation());
                        })
                    };
                    _memories[id] = _memory;
                    _memory.Run();
                }
            }
        }

        private void _disable()
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            ImageResource i = Element.GetImage();
            // The change check compares references, so a different object with equal content still
            // triggers a reload.
            if (!object.ReferenceEquals(_image_cached, i))
            {
                _image_cached = i;
                _update_sources_scheduled = true;
            }

            // The flag is cleared before updating, so a reload runs once per change, not on every
            // draw.
            if (_update_sources_scheduled)
            {
                _update_sources_scheduled = false;
                _updateSources(canvas);
            }
            // Nothing is drawn until the handler reports an image. AspectRatio.Calculate then fits
            // the image's size into the cell bounds according to the aspect setting and the
            // original-size flag.
            if (_memory != null && _memory.GetDrawImage(out DrawImage draw_image))
            {
                AspectRatio.Calculate(Element.GetAspectRatio(), Element.GetUseOriginalSize(), bounds, new DrawSize (draw_image.Width, draw_image.Height), out var b);
                canvas.DrawImage(draw_image, b);
            }
        }

        protected override Color _getBackgroundColor()
        {
            Color default_color = Color.Default;
            // Invalid wins over selected, and the checks stop at the first match.
            if (!Element.IsValid)
            {
                default_color = HardcodedStyles.ColorDataGridCellInvalidBackground;
            }
            else if (Element.RenderedCell.GridControl.Selection.IsSelectedRow(Element.RenderedCell))
            {
                default_color = HardcodedStyles.ColorDataGridCellSelectedBackground;
            }
            // A non-default colour loaded from the row context overrides both the invalid and the
            // selected colour. A red column colour on an invalid cell shows red.
            DataGridBaseReadonlyPropertyAccess<Color> p = Element.Column.ColumnDefinition.PropertyBackgroundColor;
            if (p != null)
            {
                var bg_color = p.Load(Element.RenderedCell.Row.RowContext);
                if (!bg_color.IsDefault)
                {
                    default_color = bg_color;
                }
            }
            return default_color;
        }

        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            // The hit area is whatever rectangle was used on the last draw, so a cell that was
            // never drawn gets no hits there.
            return _bounds_previous_draw.Contains(p);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG || purpose == HitTestPurposeKind.WHEEL)
            {
                return false;
            }
            return true;
        }

        protected override void _handleHover(DrawPoint p, bool value)
        {
            base._handleHover(p, value);
            // Entering shows a hand cursor and leaving restores the arrow.
            Wrapper.Get<IMouseService>().SetMouseCursorState(value ? MouseCursorState.HAND : MouseCursorState.ARROW);
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // Press selects the cell and release raises the click. Cancel and the right-button
            // handlers simply report the event as handled, and right press also forwards the point
            // to the grid.
            Element.RenderedCell.GridControl.Selection.SetSelectedCell(Element.RenderedCell);
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            Element.SendClicked();
            return true;
        }

        protected override bool _handleMouseLeftCancel(DrawPoint p)
        {
            return true;
        }

        protected override void _onRemoved()
        {
            _disable();
        }

        protected override bool _handleMouseRightDown(DrawPoint p)
        {
            Element.RenderedCell.GridControl.SendRightClick(p, Element);
            return true;
        }

        protected override bool _handleMouseRightUp(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseRightCancel(DrawPoint p)
        {
            return true;
        }
    }
}
