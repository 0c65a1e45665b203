/*
 * Draws one image resource through a SkiaImageMemoryHandler that the renderer creates lazily
 * inside _draw. The handler needs the canvas's image factory, so the constructor, _onAdded and
 * changes to Source only set _update_sources_scheduled. The next draw then rebuilds the handler.
 * When the handler reports a loaded image, a redraw is posted to the main thread. Removal disables
 * the handler, and a later add schedules a fresh one.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaImageControlRenderer : SkiaVisualElementRenderer<ImageControl>
    {
        public SkiaImageControlRenderer(SkiaPlatform platform, ImageControl element)
            : base(platform, element)
        {
            _update_sources_scheduled = true;
        }

        private void _updateSources(ICanvas canvas)
        {
            // Any previous handler is disabled before the replacement is built, so at most one
            // handler per renderer is active.
            _disable();

            _memory = new SkiaImageMemoryHandler(_wrapper, canvas.GetImageFactory())
            {
                Sources = (from s in new ImageResource[] { Element.Resource }
                           where s != null
                           select s).ToImmutableArray(),
                ImageUpdatedCommand = new Command(() =>
                {
                    // The update command marshals the invalidation onto the main thread, so the
                    // handler may invoke it from any thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SendScheduleSkiaInvalidation();
                    });
                })
            };

            // Loading starts here, and GetDrawImage returns false until an image is available.
            _memory.Run();
        }

        protected override void _onAdded()
        {
            base._onAdded();
            // _onRemoved disabled the handler, so re-adding must schedule a rebuild or the image
            // would never reappear.
            _update_sources_scheduled = true;
        }

        protected override void _onRemoved()
        {
            base._onRemoved();
            _disable();
        }

        private void _disable()
        {
            // The field is cleared before Disable is called, so a draw running afterwards sees no
            // handler instead of a disabled one.
            SkiaImageMemoryHandler memory = _memory;
            _memory = null;
            memory?.Disable();
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);

            if (e.PropertyName == WhichProperty<ImageControl>(i => i.Source))
            {
                _update_sources_scheduled = true;
            }
        }

        protected override Color _getBackgroundColor() =>
            Element.BackgroundColor;

        protected override Color _getBorderColor() =>
            Color.Transparent;

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // The flag is cleared before rebuilding, so each scheduled update builds the handler
            // exactly once per draw.
            if (_update_sources_scheduled)
            {
                _update_sources_scheduled = false;
                _updateSources(canvas);
            }
            // Until the handler has an image, only the background color is shown.
            if (!(_memory is null) && _memory.GetDrawImage(out DrawImage image))
            {
                canvas.DrawImage(image, bounds);
            }
        }

        private SkiaImageMemoryHandler _memory;
        private bool _update_sources_scheduled;
    }
}
