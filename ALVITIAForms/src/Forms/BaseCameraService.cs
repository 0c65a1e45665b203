/*
 * Defines the default camera service and a holder that tells a camera implementation where to save
 * a captured file and what to run once it is saved. The base service reports every capability as
 * available, captures and picks nothing, returns a fixed 1×1 picture size, and passes the scale
 * through unchanged. Subclasses override only the members they support.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Threading.Tasks;
    using ALVITIA.Assets;
    using Xamarin.Forms;

    public sealed class PhotoStorageInstructions
    {
        public string Comment;
        private readonly string _full_path;
        private readonly Func<PhotoStorageInstructions, Task> _handle_file_saved_async;

        public PhotoStorageInstructions(string full_path, Func<PhotoStorageInstructions, Task> handle_file_saved_async)
        {
            _full_path = full_path;
            _handle_file_saved_async = handle_file_saved_async;
        }

        public string FullPath => _full_path;

        public async Task HandleFileSavedAsync()
        {
            // When no callback was supplied, the null-conditional yields null and the coalesce
            // awaits a completed task instead, so the call does nothing rather than throwing.
            await (_handle_file_saved_async?.Invoke(this) ?? Task.CompletedTask);
        }
    }

    public class BaseCameraService : BaseService, ICameraService
    {
        #region ICameraService Members

        #region Public Methods

        public virtual bool ShouldUseExternalCamera()
        {
            return true;
        }

        public virtual (int width, int height) GetPictureDimensions(string fullPath)
        {
            // The file at fullPath is not read, so every path yields (1, 1).
            return (1, 1);
        }

        #endregion

        #region Public Properties

        public virtual bool IsCameraAvailable
        {
            get => true;
        }
        public virtual bool IsTakePhotoSupported
        {
            get => true;
        }
        public virtual bool IsPickPhotoSupported
        {
            get => true;
        }
        public virtual bool IsTakeVideoSupported
        {
            get => true;
        }
        public virtual bool IsPickVideoSupported
        {
            get => true;
        }

        /// <summary>
        /// These base methods do nothing, so neither the storage-instructions factory nor its saved
        /// callback is ever invoked here.
        /// </summary>
        public virtual void PickPhoto(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, PhotoPickOptions options)
        {
        }
        public virtual void PickVideo(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, PhotoPickOptions options)
        {
        }
        public virtual void TakePhoto(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options)
        {
        }
        public virtual void TakeVideo(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions)
        {
        }

        public virtual double AdjustScaleFactor(string path, double scale)
        {
            return scale;
        }

        #endregion
        #endregion
    }
}
