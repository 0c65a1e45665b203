using System.IO;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Takes or picks photos through the wrapper's <see cref="ICameraService"/>: each photo is
    /// stored under a new name in the app's photo directory and handed to the caller's callback.
    /// </summary>
    public static class CameraHelper
    {
        public const string PhotoDirectoryName = "photos";

        public static bool IsCameraAvailable(Wrapper wrapper)
        {
            var camera = wrapper.Get<ICameraService>();
            return camera != null && camera.IsCameraAvailable;
        }

        public static void TakePhoto(this IWindowContext window_context, Func<PhotoSavedEventArgs, Task> save_photo, PhotoTakeOptions take_options = default)
        {
            var wrapper = window_context.Wrapper;
            wrapper.Get<ICameraService>().TakePhoto(window_context, () => _newStorageInstructions(wrapper, save_photo), 1.0, take_options);
        }

        public static void PickPhoto(this IWindowContext window_context, Func<PhotoSavedEventArgs, Task> save_photo)
        {
            var wrapper = window_context.Wrapper;
            wrapper.Get<ICameraService>().PickPhoto(window_context, () => _newStorageInstructions(wrapper, save_photo), default);
        }

        private static PhotoStorageInstructions _newStorageInstructions(Wrapper wrapper, Func<PhotoSavedEventArgs, Task> save_photo)
        {
            var directory = Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), PhotoDirectoryName);
            Directory.CreateDirectory(directory);
            var full_path = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".jpg");
            return new PhotoStorageInstructions(full_path, async instructions =>
            {
                await (save_photo?.Invoke(new PhotoSavedEventArgs(instructions.FullPath, instructions.Comment)) ?? Task.CompletedTask);
            });
        }
    }
}
