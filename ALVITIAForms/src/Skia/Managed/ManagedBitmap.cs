/*
 * Holds a decoded pixel buffer together with the factory that produced it, and turns it into a
 * ManagedImage over that same buffer and factory.
 */
using System.Buffers;
using ALVITIA.Forms;
using Newtonsoft.Json;
using SkiaSharp;

namespace ALVITIA.Skia.Managed
{
	public sealed class ManagedBitmap : DrawBitmap
	{
		private readonly ManagedImageFactory _image_factory;
		private readonly ImageBuffer _buffer;

		public ManagedBitmap(ManagedImageFactory image_factory, ImageBuffer buffer)
		{
			_image_factory = image_factory;
			_buffer = buffer;
		}

		public override IDrawImageFactory GetImageFactory()
		{
			return _image_factory;
		}

		public override DrawImage ToImage()
		{
			return new ManagedImage(_image_factory, _buffer);
		}
	}
}
