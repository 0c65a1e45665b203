using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A photo file written by the camera, the gallery picker or the signature pad, as the photo
    /// controls and upload queues take it; it converts to and from <see cref="PhotoSavedEventArgs"/>.
    /// </summary>
    public sealed class PhotoFile
    {
        public string FullPath { get; set; }
        public string Comment { get; set; }

        public static implicit operator PhotoSavedEventArgs(PhotoFile photo_file)
        {
            return photo_file == null ? null : new PhotoSavedEventArgs(photo_file.FullPath, photo_file.Comment);
        }

        public static implicit operator PhotoFile(PhotoSavedEventArgs photo_args)
        {
            return photo_args == null ? null : new PhotoFile { FullPath = photo_args.FullPath, Comment = photo_args.Comment };
        }
    }
}
