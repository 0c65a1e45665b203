/*
 * Shows a postool's planogram pictures as a two-column grid of cached image controls, each opening
 * its file externally when tapped. An update gathers file references in priority order: renderings
 * of the most recent layout plus the port-layout rendering, then the postool type's file only if
 * none was found, then a literal "none" entry. The gathering can run on a background task, but the
 * child views are always changed on the main thread. Measuring reports the screen width and a
 * height of one row per two images, and LayoutChildren splits the given area into equal cells.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.DeviceInformation;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    public sealed class PostoolPlanogramControl : Layout<View>, ISimplifiedMeasureControl {
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private PostoolModel _postool;

        public PostoolPlanogramControl(IWindowContext window_context) {
            _window_context = window_context;
            _wrapper        = window_context.Wrapper;
        }

        /// <summary>
        /// The model is stored before updating because _updateInternal reads _postool.
        /// </summary>
        public void SetPostool(PostoolModel postool, Boolean synchronous) {
            _postool = postool;
            _update(synchronous);
        }

        public void Update(Boolean synchronous) {
            _update(synchronous);
        }

        private void _update(Boolean synchronous) {
            if (synchronous) {
                _updateInternal();
            }else {
                // The background task is not awaited; all view changes are marshalled back to the
                // main thread inside _updateInternal.
                Tasks.Forget(Task.Run(() => _updateInternal()));
            }
        }

        /// <summary>
        /// Existing image controls are reused: surplus ones are removed from the end and missing
        /// ones appended, so the child count matches photos. For example, 3 images and 1 photo
        /// leave one image.
        /// </summary>
        private void _setPhotos(ImmutableArray<(TableType type, String guid)> photos) {
            var images = Children.OfType<CachedImageControl>().ToImmutableArray();
            while (images.Length > photos.Length) {
                var image = images.Last();
                images = images.Remove(image);
                Children.Remove(image);
            }
            while (images.Length < photos.Length) {
                var image = new CachedImageControl(_window_context) {
                    DownsampleToViewSize  = true,
                    RetryCount            = 0,
                    RetryDelay            = 250,
                    BitmapOptimizations   = false,
                    ErrorPlaceholderResource   = AssetsSyvonex.IMAGE_MISSING,
                    LoadingPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
                    Margin                     = 10d
                };
                images = images.Add(image);
                Children.Add(image);
            }
            foreach (var (i, type, entity_name) in photos.Select((o, i) => (i, o.type, o.guid))) {
                var image = images[i];
                image.Resource = _wrapper.Get<IndexedFileHelper>()
                    .GetImage(FileLookupMode.DefaultEmptyImage, (type, entity_name));
                // A reused image would otherwise keep its earlier tap handler and open the old
                // file as well.
                image.GestureRecognizers.Clear();
                image.GestureRecognizers.Add(new TapGestureRecognizer {
                    Command = new Command(_ => FileOpenHelper.OpenFileExternal<FileModel>(_window_context, entity_name, TranslationExtensions.Translate("#title planogram"), null)),
                });
            }
        }

        public Double SimplifiedMeasureHeight {
            get {
                // For example, 3 images give Ceiling(1.5) = 2 rows, so the height is twice the row
                // height.
                return (Int32)Math.Ceiling(Children.OfType<CachedImageControl>().Count() / 2d) * GetRowHeight();
            }
        }

        public Double SimplifiedMeasureWidth {
            get {
                return GetRowWidth();
            }
        }

        protected override SizeRequest OnMeasure(Double widthConstraint, Double heightConstraint) {
            return new SizeRequest(new Size(((ISimplifiedMeasureControl) this).SimplifiedMeasureWidth, ((ISimplifiedMeasureControl) this).SimplifiedMeasureHeight));
        }

        public Int32 GetRowHeight() {
            // The row height is 30% of the page width and ignores the height constraint passed to
            // OnMeasure.
            return (Int32) (_window_context.GetPageBounds().Width * .3d);
        }

        public Int32 GetRowWidth() {
            return _wrapper.Get<IDeviceService>().ScreenWidth;
        }

        protected override void LayoutChildren(Double x, Double y, Double width, Double height) {
            var images = Children.OfType<CachedImageControl>().ToImmutableArray();
            // With no images the loop below never runs, so the division by max_y is not reached.
            var max_y  = (Int32) Math.Ceiling(images.Length / 2d);

            foreach (var (view, i) in images.Select((o, i) => (o, i))) {
                if (view is CachedImageControl image) {
                    // For example, index 3 goes to row 1, column 1, the right cell of the second
                    // row.
                    var row    = (Int32) Math.Floor(i / 2d);
                    var column = i % 2;

                    var cell_width  = (Int32) Math.Floor(width / 2d);
                    // Cells share the height actually given, so it may differ from the row height
                    // reported in measuring.
                    var cell_height = (Int32) Math.Floor(height / max_y);

                    image.Layout(new Rectangle(x + cell_width * column, y + cell_height * row, cell_width, cell_height));
                }
            }
        }

        private void _updateInternal() {
            var photos = ImmutableArray<(TableType type, String guid)>.Empty;
            // Both history and current guidelines count when looking for the most recent layout.
            var layout = _wrapper.Get<PostoolLayoutService>().GetMostRecentLayout(_postool, PostoolGuidelineStatus.HISTORY | PostoolGuidelineStatus.CURRENT, null);
            if (layout != null) {
                var guids = layout.GetPostoolRenderingGuids();
                if (guids.Length > 0) {
                    photos = photos.AddRange(guids.Select(g => ((TableType) typeof(FileModel), g)));
                }
            }
            {
                var planogram = _postool?.GetListTypePostoolPortlayout();
                if (planogram != null) {
                    photos = photos.Add(((TableType)typeof(FileModel), planogram.type_postool_portlayout_app_rendering_file_guid));
                }
            }
            // The postool type's file is only a fallback when neither layout source gave a
            // rendering.
            if (photos.Length == 0) {
                var guid = _postool?.GetListTypePostool()?.type_postool_file_guid;
                if (guid != null) {
                    photos = photos.Add(((TableType)typeof(FileModel), guid));
                }
            }
            // This keeps at least one entry, so the grid always has at least one image child.
            if (photos.Length == 0) {
                photos = photos.Add(((TableType)typeof(FileModel), "none"));
            }
            // _setPhotos changes Children, so it must run on the UI thread even when gathering ran
            // on a background task.
            Device.BeginInvokeOnMainThread(() => {
                _setPhotos(photos);
                this.RecalculateGridTable();
            });
        }
    }
}
