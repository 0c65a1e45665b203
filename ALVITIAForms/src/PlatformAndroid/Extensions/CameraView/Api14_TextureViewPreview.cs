/*
 * Shows the camera preview in a TextureView added to the given parent view. The listener reacts to
 * the surface texture becoming available or changing size by recording the size, reapplying the
 * rotation transform and raising the surface-changed notification, on which the camera attaches
 * its preview. It reports SurfaceTexture as its output class, so the camera uses
 * SetPreviewTexture, and counts as ready only while the texture exists.
 */
using Android.Annotation;
using Android.Content;
using Android.Graphics;
using Android.Views;
using ALVITIA.PlatformAndroid.Extensions.CameraView;
using System;
using static Android.Views.TextureView;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    public sealed class Api14_TextureViewPreview : PreviewImpl
    {
        private readonly TextureView _texture_view;

        private int _display_orientation;

        public Api14_TextureViewPreview(Context context, ViewGroup parent)
        {
            _texture_view = new TextureView(context);
            _texture_view.SurfaceTextureListener = new TextureViewSurfaceTextureListener(this);
            parent.AddView(_texture_view);
        }

        /// <summary>
        /// Needs an existing surface texture; sets the buffer size the camera renders into.
        /// </summary>
        [TargetApi(Value = 15)]
        public override void SetBufferSize(int width, int height)
        {
            _texture_view.SurfaceTexture.SetDefaultBufferSize(width, height);
        }

        /// <summary>
        /// Wraps the current texture in a new Surface on every call.
        /// </summary>
        public override Surface GetSurface()
        {
            return new Surface(_texture_view.SurfaceTexture);
        }

        public override object GetSurfaceTexture()
        {
            return _texture_view.SurfaceTexture;
        }

        public override View GetView()
        {
            return _texture_view;
        }

        public override Type GetOutputClass()
        {
            return typeof(SurfaceTexture);
        }

        /// <summary>
        /// Stores the orientation and recomputes the view transform at once.
        /// </summary>
        public override void SetDisplayOrientation(int displayOrientation)
        {
            _display_orientation = displayOrientation;
            this._configureTransform();
        }

        public override bool IsReady()
        {
            return _texture_view.SurfaceTexture != null;
        }

        /// <summary>
        /// At 90 or 270 degrees SetPolyToPoly maps the four view corners onto rotated corners; for
        /// 90, top-left (0,0) goes to bottom-left (0,height). 180 rotates about the center, and any
        /// other value, such as 0 or 45, leaves the identity matrix.
        /// </summary>
        private void _configureTransform()
        {
            Matrix matrix = new Matrix();
            if (_display_orientation % 180 == 90)
            {
                int width = Width;
                int height = Height;
                // Rotate the camera preview when the screen is landscape.
                matrix.SetPolyToPoly(new float[]
                {
                        0f, 0f, // 0
                        width, 0f, // 1
                        0f, height, // 2
                        width, height, // 3
                }, 0, _display_orientation == 90 ?
                    new float[] // clockwise
                    {
                            0f, height, // 2
                            0f, 0f, // 0
                            width, height, // 3
                            width, 0f, // 1
                    } : new float[] // counter-clockwise
                    {
                            width, 0f, // 1
                            width, height, // 3
                            0f, 0f, // 0
                            0f, height, // 2
                    }, 0, 4);
            }
            else if (_display_orientation == 180)
            {
                // The center is computed with integer division of the view size.
                matrix.PostRotate(180f, Width / 2, Height / 2);
            }
            _texture_view.SetTransform(matrix);
        }

        private sealed class TextureViewSurfaceTextureListener : Java.Lang.Object, ISurfaceTextureListener
        {
            /// <summary>
            /// Back-reference used to reach the preview's private members from the listener
            /// callbacks.
            /// </summary>
            private Api14_TextureViewPreview _that;
            public TextureViewSurfaceTextureListener(Api14_TextureViewPreview that)
            {
                this._that = that;
            }

            void ISurfaceTextureListener.OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
            {
                // The size is recorded before the transform is configured, since
                // _configureTransform reads Width and Height.
                _that.SetSize(width, height);
                _that._configureTransform();
                _that._dispatchSurfaceChanged();
            }


            bool ISurfaceTextureListener.OnSurfaceTextureDestroyed(SurfaceTexture surface)
            {
                // A zero size records that no surface exists; returning true lets the TextureView
                // release the texture.
                _that.SetSize(0, 0);
                return true;
            }

            void ISurfaceTextureListener.OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
            {
                _that.SetSize(width, height);
                _that._configureTransform();
                _that._dispatchSurfaceChanged();
            }

            /// <summary>
            /// Per-frame texture updates need no handling here.
            /// </summary>
            void ISurfaceTextureListener.OnSurfaceTextureUpdated(SurfaceTexture surface)
            {
            }
        }
    }
}
