/*
 * Provides a camera preview surface backed by a SurfaceView, which the constructor creates and
 * adds to the given parent. The nested callback reports each surface size change to the preview
 * through SetSize. It raises _dispatchSurfaceChanged only when the view is not in the middle of a
 * layout pass. A destroyed surface reports a size of 0 by 0, the same values IsReady tests for.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.View;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Preview based on a <see cref="SurfaceView"/>.
    /// </summary>
    public class Api9_SurfaceViewPreview : PreviewImpl
    {
        private readonly SurfaceView _surface_view;

        public Api9_SurfaceViewPreview(Context context, ViewGroup parent)
        {
            _surface_view = new SurfaceView(context);
            parent.AddView(_surface_view);
            // The holder is the object the camera writes into; GetSurface and GetSurfaceHolder
            // both read it from the view rather than caching it.
            ISurfaceHolder holder = _surface_view.Holder!;
            holder.SetType(SurfaceType.PushBuffers);
            holder.AddCallback(new _SurfaceHolderCallback(this));
        }

        public override Surface GetSurface()
        {
            return GetSurfaceHolder().Surface!;
        }

        public override ISurfaceHolder GetSurfaceHolder()
        {
            return _surface_view.Holder!;
        }

        public override View GetView()
        {
            return _surface_view;
        }

        /// <summary>
        /// Tells callers that this preview's output is an ISurfaceHolder, obtainable through
        /// GetSurfaceHolder.
        /// </summary>
        public override Type GetOutputClass()
        {
            return typeof(ISurfaceHolder);
        }

        public override void SetDisplayOrientation(int displayOrientation)
        {
        }

        public override bool IsReady()
        {
            // Either dimension being 0 counts as not ready, including the 0 by 0 reported when the
            // surface is destroyed.
            return Width != 0 && Height != 0;
        }

        private sealed class _SurfaceHolderCallback : Java.Lang.Object, ISurfaceHolderCallback
        {
            private readonly Api9_SurfaceViewPreview _that;

            public _SurfaceHolderCallback(Api9_SurfaceViewPreview that)
            {
                _that = that;
            }

            void ISurfaceHolderCallback.SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
            {
                _that.SetSize(width, height);
                // The new size is always recorded by SetSize above, but the change is not
                // dispatched while the view is being laid out.
                if (!ViewCompat.IsInLayout(_that._surface_view))
                {
                    _that._dispatchSurfaceChanged();
                }
            }

            void ISurfaceHolderCallback.SurfaceCreated(ISurfaceHolder holder)
            {
            }

            void ISurfaceHolderCallback.SurfaceDestroyed(ISurfaceHolder holder)
            {
                _that.SetSize(0, 0);
            }
        }
    }
}
