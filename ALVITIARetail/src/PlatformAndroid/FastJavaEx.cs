/*
 * Exposes a camera frame held in Java-side memory to ZXing as a luminance source, without first
 * copying the whole frame into a managed array. The source reads one byte per pixel from the start
 * of the frame, with the full frame width as its row stride. Only the requested rectangle is
 * copied, row by row, through BlockCopyTo. A crop makes a new source over the same buffer by
 * shifting the offsets, not by copying bytes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ApxLabs.FastAndroidCamera;
using ALVITIA.Barcode;
using Java.Interop;
using ZXing;

namespace ALVITIA.PlatformAndroid
{
    public static class FastJavaArrayEx
    {
        /// <summary>
        /// Copies bytes from the native memory behind the array, starting sourceIndex bytes in,
        /// into a managed array. The count is the smallest of length, the array's Count and the
        /// room left after arrayIndex. For example, length 640 with a 1000-byte target and
        /// arrayIndex 500 copies 500 bytes.
        /// </summary>
        public static unsafe void BlockCopyTo(this FastJavaByteArray self, Int32 sourceIndex, Byte[] array, Int32 arrayIndex, Int32 length)
        {
            var pinned = (void*)(self.Raw + sourceIndex);

            Marshal.Copy(new IntPtr(pinned), array, arrayIndex, Math.Min(length, Math.Min(self.Count, array.Length - arrayIndex)));
        }
    }

    public sealed class FastJavaByteArrayYUVLuminanceSource : BaseLuminanceSource
    {
        private readonly FastJavaByteArray _yuv;
        private readonly int _dataWidth;
        private readonly int _dataHeight;
        private readonly int _left;
        private readonly int _top;

        public FastJavaByteArrayYUVLuminanceSource(FastJavaByteArray yuv,
          int dataWidth,
          int dataHeight,
          int left,
          int top,
          int width,
          int height)
          : base(width, height)
        {
            if (left < 0)
                throw new ArgumentException("Negative value", "left");

            if (top < 0)
                throw new ArgumentException("Negative value", "top");

            if (width < 0)
                throw new ArgumentException("Negative value", "width");

            if (height < 0)
                throw new ArgumentException("Negative value", "height");

            // Checked against the full frame so that every row read later stays inside its width
            // and height; for example, left 600 with width 100 in a 640-wide frame is rejected.
            if ((left + width > dataWidth) || (top + height > dataHeight))
                throw new ArgumentException("Crop rectangle does not fit within image data.");

            _yuv = yuv;
            _dataWidth = dataWidth;
            _dataHeight = dataHeight;
            _left = left;
            _top = top;
        }

        public override byte[] getRow(int y, byte[] row)
        {
            if (y < 0 || y >= Height)
                throw new ArgumentException($"Requested row is outside the image: {y}", nameof(y));

            int width = Width;

            if (row == null || row.Length < width)
                row = new byte[width];

            // Row y of the crop begins (y + top) full rows in, plus left; with top 10, left 20, a
            // 640-wide frame and y 5, that is 15 * 640 + 20 = 9620.
            int offset = (y + _top) * _dataWidth + _left;

            _yuv.BlockCopyTo(offset, row, 0, width);

            return row;
        }

        public override byte[] Matrix
        {
            get
            {
                int width = Width;
                int height = Height;
                int length = width * height;

                var result = new byte[length];

                int offset = _top * _dataWidth + _left;

                // When the crop spans the full frame width its rows lie back to back, so one copy
                // fills the whole matrix.
                if (width == _dataWidth)
                {
                    _yuv.BlockCopyTo(offset, result, 0, length);
                    return result;
                }

                for (int i = 0; i < height; i++)
                {
                    int rowStart = i * width;

                    _yuv.BlockCopyTo(offset, result, rowStart, width);

                    // Steps a whole frame row, skipping the bytes outside the crop on both sides.
                    offset += _dataWidth;
                }

                return result;
            }
        }

        public override bool CropSupported
        {
            get { return true; }
        }

        public override LuminanceSource crop(int left, int top, int width, int height)
        {
            // Offsets are relative to this crop, so they are added to the current left and top,
            // and the constructor then checks the result against the full frame.
            return new FastJavaByteArrayYUVLuminanceSource(_yuv, _dataWidth, _dataHeight, _left + left, _top + top, width, height);
        }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
        {
            // Used by the base class for derived images, such as rotated ones, whose luminance is
            // already in a managed array.
            return new PlanarYUVLuminanceSource(newLuminances, width, height, 0, 0, width, height, false);
        }
    }
}
