using System;
using Android.Views;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// The preview surface came, changed size or is ready again: the camera attaches its output.
    /// </summary>
    public delegate void SurfaceChangedDelegate();

    /// <summary>
    /// The view a camera draws its preview into (a SurfaceView or a TextureView): its surface, its
    /// current size (0 x 0 while it has no surface) and a callback for when that surface changes.
    /// </summary>
    public abstract class PreviewImpl
    {
        private SurfaceChangedDelegate _callback;

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void SetCallback(SurfaceChangedDelegate callback)
        {
            _callback = callback;
        }

        public abstract Surface GetSurface();

        public abstract View GetView();

        /// <summary>
        /// The type the camera renders into: ISurfaceHolder or SurfaceTexture.
        /// </summary>
        public abstract Type GetOutputClass();

        public abstract void SetDisplayOrientation(int displayOrientation);

        public abstract bool IsReady();

        /// <summary>
        /// The holder of a SurfaceView preview; other previews have none.
        /// </summary>
        public virtual ISurfaceHolder GetSurfaceHolder()
        {
            return null;
        }

        /// <summary>
        /// The SurfaceTexture of a TextureView preview; other previews have none.
        /// </summary>
        public virtual object GetSurfaceTexture()
        {
            return null;
        }

        /// <summary>
        /// Sets the size of the buffers the camera renders into. A SurfaceView preview's holder
        /// takes the size the camera gives, so by default nothing is set.
        /// </summary>
        public virtual void SetBufferSize(int width, int height)
        {
        }

        protected void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        protected void _dispatchSurfaceChanged()
        {
            _callback?.Invoke();
        }
    }
}
