using Android.Media;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Conversions of camera images.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A YUV_420_888 camera image as NV21 bytes: the full Y plane row by row, then V and U
        /// interleaved at half resolution. The planes' row and pixel strides are followed, so
        /// padded rows and planar or semi-planar layouts all convert.
        /// </summary>
        public static byte[] YUV420toNV21(Image image)
        {
            var width = image.Width;
            var height = image.Height;
            var planes = image.GetPlanes();
            var result = new byte[width * height + 2 * (width / 2) * (height / 2)];

            var y_plane = _bytesOf(planes[0]);
            var y_row_stride = planes[0].RowStride;
            var y_pixel_stride = planes[0].PixelStride;
            var position = 0;
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    result[position++] = y_plane[row * y_row_stride + col * y_pixel_stride];
                }
            }

            var u_plane = _bytesOf(planes[1]);
            var v_plane = _bytesOf(planes[2]);
            var uv_row_stride = planes[1].RowStride;
            var uv_pixel_stride = planes[1].PixelStride;
            for (var row = 0; row < height / 2; row++)
            {
                for (var col = 0; col < width / 2; col++)
                {
                    var index = row * uv_row_stride + col * uv_pixel_stride;
                    result[position++] = v_plane[index];
                    result[position++] = u_plane[index];
                }
            }
            return result;
        }

        private static byte[] _bytesOf(Image.Plane plane)
        {
            var buffer = plane.Buffer;
            buffer.Rewind();
            var bytes = new byte[buffer.Remaining()];
            buffer.Get(bytes);
            return bytes;
        }
    }
}
