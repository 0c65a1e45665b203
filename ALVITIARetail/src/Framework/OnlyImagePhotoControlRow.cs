using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A photo row of a stored file row that shows only the image (no title, comment or delete
    /// button), for photo controls in image-only mode.
    /// </summary>
    public sealed class OnlyImagePhotoControlRow : ModelBasedPhotoControlRow
    {
        public OnlyImagePhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, PhotoControlEntry entry) : base(photo_control, window_context, entry)
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _image?.Layout(new Rectangle(x, y, width, height));
        }
    }
}
