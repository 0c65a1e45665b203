/*
 * Draws a cached image control on a Skia canvas through a memory handler that loads the element's
 * image sources. A flag is set at construction, on re-adding to the visual tree and on changes to
 * the resource properties, and the handler is then rebuilt on the next draw, because building it
 * needs the canvas's image factory. Each rebuild disables the previous handler before starting a
 * new one, and removal from the tree disables the handler without scheduling a rebuild. The
 * handler reports image updates through a command that schedules a repaint on the main thread, and
 * each draw fits whatever image the handler then holds into the bounds.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Skia;
using ALVITIA.Skia.Images;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaCachedImageControlRenderer : SkiaVisualElementRenderer<CachedImageControl>
    {
        /// <summary>
        /// Handler for the current sources. It is null before the first draw and after removal, and
        /// in that state _draw paints only the border.
        /// </summary>
        private SkiaImageMemoryHandler _memory;
        /// <summary>
        /// True when the next _draw must rebuild _memory; _draw clears it before the rebuild runs.
        /// </summary>
        private bool _update_sources_scheduled;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="platform">Platform.</param>
        /// <param name="element">Element.</param>
        public SkiaCachedImageControlRenderer(SkiaPlatform platform, CachedImageControl element)
            : base(platform, element)
        {
            _update_sources_scheduled = true;
        }

        /// <summary>
        /// Set up image sources.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        private void _updateSources(ICanvas canvas)
        {
            // Disabling first keeps at most one handler per renderer. The old handler is dropped
            // even when the new one gets an empty source list.
            _disable();
            var h = new SkiaImageMemoryHandler(_wrapper, canvas.GetImageFactory());
            // Null resources are filtered out, so with both unset the handler gets an empty array.
            // The main resource comes first and the error placeholder second.
            h.Sources = new[] { Element.Resource, Element.ErrorPlaceholderResource }
                .Where(s => s != null)
                .ToImmutableArray();
            h.ImageUpdatedCommand = new Command(() =>
            {
                // The invalidation is posted to the main thread whichever thread raises the
                // command.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SendScheduleSkiaInvalidation();
                });
            });
            _memory = h;
            _memory.Run();
        }

        /// <summary>
        /// Called when added to the visual tree.
        /// </summary>
        protected override void _onAdded()
        {
            base._onAdded();
            // _onRemoved dropped the handler, so a renderer that is added again needs a fresh
            // handler on its next draw.
            _update_sources_scheduled = true;
        }

        /// <summary>
        /// Called when removed from the visual tree.
        /// </summary>
        protected override void _onRemoved()
        {
            base._onRemoved();
            _disable();
        }

        /// <summary>
        /// Disable the current state memory handler.
        /// </summary>
        private void _disable()
        {
            var memory = _memory;
            // The field is cleared before Disable is called, so this renderer holds no handler
            // whatever Disable does. A second call finds null and returns.
            _memory = null;
            if (memory == null)
                return;
            memory.Disable();
        }

        /// <summary>
        /// Element property change event.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(Element.Resource):
                case nameof(Element.ErrorPlaceholderResource):
                case nameof(Element.LoadingPlaceholderResource):
                    // This only flags the rebuild, which happens on the next _draw. Several
                    // property changes before one draw therefore cost a single rebuild.
                    _update_sources_scheduled = true;
                    break;
            }
        }

        /// <summary>
        /// Get background color.
        /// </summary>
        /// <returns>Background color.</returns>
        protected override Color _getBackgroundColor()
        {
            return Element.BackgroundColor;
        }

        /// <summary>
        /// Get border color.
        /// </summary>
        /// <returns>Border color.</returns>
        protected override Color _getBorderColor()
        {
            return HardcodedStyles.ColorImageBorder;
        }

        /// <summary>
        /// Draw element.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        /// <param name="draw_info">Draw info.</param>
        /// <param name="bounds">Bounds.</param>
        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            if (_update_sources_scheduled)
            {
                _update_sources_scheduled = false;
                _updateSources(canvas);
            }

            // With an image, its natural size is fitted into the bounds by the element's Aspect,
            // and the border is stroked around the fitted rectangle. Otherwise the border outlines
            // the whole bounds.
            if (_memory != null && _memory.GetDrawImage(out var draw_image))
            {
                AspectRatio.Calculate(
                    Element.Aspect,
                    false,
                    bounds,
                    new DrawSize(draw_image.Width, draw_image.Height),
                    out var destrect
                );
                canvas.DrawImage(draw_image, destrect);
                canvas.DrawRectStroke(destrect, _getBorderColor(), _getBorderLength());
            }
            else
                canvas.DrawRectStroke(bounds, _getBorderColor(), _getBorderLength());
        }

        /// <summary>
        /// Left empty because _draw strokes the border itself, around the image rectangle when
        /// there is one.
        /// </summary>
        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }
    }
}
