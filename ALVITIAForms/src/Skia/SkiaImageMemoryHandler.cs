/*
 * Loads one drawable image through SkiaImageMemoryQueue and tries the entries of Sources one after
 * another. Run pushes a request for the first source. The second callback given to each request
 * pushes a request for the next remaining source, and the first callback stores its result and
 * executes ImageUpdatedCommand. Disable sets the token-source field to null; both callbacks check
 * that field, so a callback that runs afterwards changes nothing. Disable then cancels the pending
 * request and calls Decrement on the held result. GetDrawImage reads whatever result is stored at
 * the time it is called.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public sealed class SkiaImageMemoryHandler
    {
        private readonly Wrapper _wrapper;
        private readonly IDrawImageFactory _image_factory;
        private SkiaImageMemory _result;
        private CancellationTokenSource _cancellationTokenSource;

        public SkiaImageMemory Result => _result;
        public ImmutableArray<ImageResource> Sources { get => _sources; set => _sources = value; }
        public Command ImageUpdatedCommand { get; set; }
        public string Tag { get; set; }
        public long Generation { get; set; }

        private ImmutableArray<ImageResource> _sources = ImmutableArray<ImageResource>.Empty;

        public SkiaImageMemoryHandler(Wrapper wrapper, IDrawImageFactory image_factory)
        {
            _wrapper = wrapper;
            _image_factory = image_factory;
        }

        public void Run()
        {
            // With an empty Sources array nothing is queued, and Result keeps whatever value it
            // already had.
            if (_sources.Length > 0)
            {
                _push(_sources.First(), _sources.Skip(1).ToImmutableArray());
            }
        }

        private void _push(ImageResource resource, ImmutableArray<ImageResource> alternatives)
        {
            // Each push replaces the field with a new source. The callbacks below test the field
            // rather than the token captured here, so they act only while the handler is not
            // disabled.
            _cancellationTokenSource = new CancellationTokenSource();
            SkiaImageMemoryQueue.Push(new SkiaImageMemoryRequest(_wrapper, _image_factory, resource, _cancellationTokenSource.Token, result =>
            {
                if (_cancellationTokenSource != null)
                {
                    _result = result;
                    ImageUpdatedCommand?.Execute(null);
                }
            }, () =>
            {
                if (_cancellationTokenSource != null && alternatives.Length > 0)
                {
                    // Worked example with Sources [a, b, c]: Run pushes a with [b, c]. If the
                    // second callback runs, b is pushed with [c], then c with [], and after that
                    // the chain stops.
                    _push(alternatives.First(), alternatives.Skip(1).ToImmutableArray());
                }
            }));
        }

        public void Disable()
        {
            // Both fields are cleared before Cancel and Decrement run, so a callback that fires
            // after this point sees null and does not store a new result.
            var cancellation_token_source = _cancellationTokenSource;
            _cancellationTokenSource = null;
            var result = _result;
            _result = null;
            cancellation_token_source?.Cancel();
            result?.Decrement();
        }

        /// <summary>
        /// Returns false when there is no result yet, or when the stored result's own GetDrawImage
        /// reports false.
        /// </summary>
        internal bool GetDrawImage(out DrawImage image)
        {
            if (_result != null && _result.GetDrawImage(out var drawImage))
            {
                image = drawImage;
                return true;
            }
            else
            {
                image = null;
                return false;
            }
        }
    }
}
