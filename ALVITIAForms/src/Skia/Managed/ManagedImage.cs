/*
 * Presents an ImageBuffer as a DrawImage, exposing the buffer itself and reporting its size.
 */
using System;
using System.Buffers;
using ALVITIA.Forms;
using SkiaSharp;

namespace ALVITIA.Skia.Managed
{
	public sealed class ManagedImage : DrawImage
	{
		private readonly ManagedImageFactory _image_factory;
		private readonly ImageBuffer _buffer;
		private readonly int _width;
		private readonly int _height;

		public ImageBuffer Buffer=> _buffer;
		public override int Width => _width;
		public override int Height => _height;

		/// <summary>
		/// Width and height are read once here, from the buffer that is passed in.
		/// </summary>
		public ManagedImage(ManagedImageFactory image_factory, ImageBuffer buffer)
		{
			_image_factory = image_factory;
			_buffer = buffer;
			_width = buffer.Width;
			_height = buffer.Height;
		}

		public override void Dispose()
		{
		}
	}
}
