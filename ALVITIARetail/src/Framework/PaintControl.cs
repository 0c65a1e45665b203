using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A simple drawing control that works both on iOS and Android
    /// </summary>
    public class PaintControl : View
    {
        public INativeView_PaintControl NativeView { get; set; }

        public static string GetDirectoryPaint(Wrapper wrapper)
        {
            // Sketches are kept in a "paint" subfolder of the external app directory.
            return System.IO.Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "paint");
        }
			
        /// <summary>
        /// Save the content of the drawing control to a file
        /// </summary>
        public bool Save(string fullpath)
        {
            // With no native view attached nothing is saved and false is returned.
            return NativeView?.Save(fullpath) ?? false;
        }

        /// <summary>
        /// Draw over a file
        /// </summary>
        public bool DrawOverFile(string fullpath)
        {
            // With no native view attached nothing is drawn and false is returned.
            return NativeView?.DrawOverFile(fullpath) ?? false;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            NativeView?.Clear();
        }
    }
}
