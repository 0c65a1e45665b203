/*
 * Loads Android bitmaps for ImageResource values by turning each into a Xamarin.Forms ImageSource
 * and choosing a loader by the source's type. GetCachedBitmapAsync keeps results in the shared
 * BitmapCache, keyed by the resource's identifier. GetBitmapAsync loads without caching, and
 * GetBitmap loads on the calling thread but only for file sources. GetScaleDrawable wraps a
 * drawable so it is laid out at a size given in density-independent units.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using ALVITIA.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FileImageSourceHandler = Xamarin.Forms.Platform.Android.FileImageSourceHandler;
using ResourceManager = Xamarin.Forms.Platform.Android.ResourceManager;

namespace ALVITIA.PlatformAndroid
{
    public static class ImageResourceCache
    {
        /// <summary>
        /// Public and shared by every caller; nothing in this class removes entries, so a stored
        /// bitmap stays until outside code drops it.
        /// </summary>
        public static Dictionary<string, Bitmap> BitmapCache = new Dictionary<string, Bitmap>();

        public sealed class SynchronousFileImageSourceHandler :
            ISynchronousImageSourceHandler
        {
            /// <summary>
            /// Runs entirely on the calling thread and returns the bitmap itself, not a task, and
            /// the token is never checked. Only FileImageSource works here; any other source makes
            /// the cast throw InvalidCastException.
            /// </summary>
            public Bitmap LoadImageAsync(ImageSource imagesource,
                Context context, CancellationToken cancelationToken = new CancellationToken())
            {
                var file = ((FileImageSource) imagesource).File;
                Bitmap bitmap;
                // A string naming an existing file on disk is decoded from that path; any other
                // string is looked up as an app resource name through ResourceManager.
                if (System.IO.File.Exists(file)) {
                    bitmap = BitmapFactory.DecodeFile(file);
                }
                else
                {
                    bitmap = ResourceManager.GetBitmap(context.Resources, file);
                }

                // A null result is logged as a warning and still returned, so callers must handle
                // null.
                if (bitmap == null)
                {
                    Log.Warning("FileImageSourceHandler",
                        "Could not find image or image file was invalid: {0}", imagesource);
                }

                return bitmap;
            }
        }

        public interface ISynchronousImageSourceHandler
        {
            Bitmap LoadImageAsync(
                ImageSource imagesource, Context context,
                CancellationToken cancelationToken = new CancellationToken());
        }

        public static async Task<Bitmap> GetCachedBitmapAsync(
            ImageResource resource, Context context)
        {
            var key = resource.GetIdentifier();
            
            var imgsrc = resource.ToImageSource(Wrappers.LatestInstance);
            // A hit returns the stored bitmap without loading. On a miss the result is stored even
            // when it is null, either because no handler matched or because loading failed, so
            // later calls with that key return null without trying again.
            if (!BitmapCache.TryGetValue(key, out var bitmap))
            {

                var imageSourceHandler = GetHandler(imgsrc);
                if (imageSourceHandler != null)
                {
                    bitmap = await imageSourceHandler.LoadImageAsync(imgsrc, context);
                }

                BitmapCache[key] = bitmap;
                Android.Util.Log.Debug("ImageResourceCache", "cache image: " + key);
            }

            return bitmap;
        }

        /// <summary>
        /// Only file sources have a synchronous loader; URI, stream and any other source give null,
        /// which makes GetBitmap return null.
        /// </summary>
        private static ISynchronousImageSourceHandler GetSynchronousHandler(
            ImageSource source)
        {
            ISynchronousImageSourceHandler returnValue;

            if (source is UriImageSource)
            {
                returnValue = null;
            }
            else if (source is FileImageSource)
            {
                returnValue = new SynchronousFileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = null;
            }
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// URI sources go to ImageLoaderSourceHandler, files to FileImageSourceHandler and streams
        /// to StreamImagesourceHandler. Any other source gets null, and the callers then leave the
        /// bitmap null.
        /// </summary>
        private static IImageSourceHandler GetHandler(
            ImageSource source)
        {
            IImageSourceHandler returnValue;
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Converts density-independent units to pixels and truncates the result: 24 at density
        /// 2.75 gives 66, and 25 at 1.5 gives 37.
        /// </summary>
        private static int RequestToPixels(int sizeRequest, Context context)
        {
            return (int) (sizeRequest * context.Resources.DisplayMetrics.Density);
        }

        [CanBeNull]
        public static Bitmap GetBitmap(
            ImageResource resource, Context context)
        {
            var imgsrc = resource.ToImageSource(Wrappers.LatestInstance);
            
            var imageSourceHandler = GetSynchronousHandler(imgsrc);
            Bitmap bitmap = null;
            if (imageSourceHandler != null)
            {
                bitmap = imageSourceHandler.LoadImageAsync(imgsrc, context);
            }

            return bitmap;
        }

        [CanBeNull]
        public static async Task<Bitmap> GetBitmapAsync(
            ImageResource resource, Context context)
        {
            var imgsrc = resource.ToImageSource(Wrappers.LatestInstance);
            
            var imageSourceHandler = GetHandler(imgsrc);
            Bitmap bitmap = null;
            if (imageSourceHandler != null)
            {
                bitmap = await imageSourceHandler.LoadImageAsync(imgsrc, context);
            }

            return bitmap;
        }

        public static Drawable GetScaleDrawable(Context context, Drawable drawable,
            int width, int height)
        {
            // Scale factors of -1 leave the drawable unscaled by the level. Level 10000 is the
            // maximum, so the wrapped drawable fills the bounds set below.
            var drawable1 = new ScaleDrawable(drawable,
                GravityFlags.NoGravity,
                -1f,
                -1f);
            drawable1.SetLevel(10000);
            // Bounds are in pixels from the top-left corner: width 24 and height 16 at density 2
            // give a 48 by 32 pixel box.
            drawable1.SetBounds(0, 0, RequestToPixels(width, context), RequestToPixels(height, context));
            return drawable1;
        }
    }
}
