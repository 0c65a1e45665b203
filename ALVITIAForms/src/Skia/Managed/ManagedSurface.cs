/*
 * Backs a ManagedCanvas with a byte array rented from the shared ArrayPool, four bytes per pixel,
 * which the canvas draws into. On disposal, the first width × height × 4 bytes are copied to the
 * native backbuffer and the array goes back to the pool. Drawing therefore has to be finished
 * before Dispose.
 */
using System;
using System.Buffers;
using SkiaSharp;

namespace ALVITIA.Skia.Managed
{
	public sealed class ManagedSurface : ISurface, IDisposable
	{
		private readonly Wrapper _wrapper;
		private readonly int _surface_width;
		private readonly int _surface_height;
		private readonly IntPtr _backbuffer;
		private readonly ImageBuffer _buffer;
		private readonly ManagedCanvas _canvas;
		private bool _is_disposed;

		public ICanvas Canvas => _canvas;

		public ManagedSurface (Wrapper wrapper, int surface_width, int surface_height, IntPtr backbuffer)
		{
			_wrapper = wrapper;
			_surface_width = surface_width;
			_surface_height = surface_height;
			_backbuffer = backbuffer;

			// Rent may return a longer array than requested, but only width × height × 4 bytes are
			// used; for example, 800 × 600 needs 1,920,000.
			_buffer = new ImageBuffer (new ImageData { ByteArray = ArrayPool<byte>.Shared.Rent(surface_width * surface_height * 4) }, surface_width, surface_height);
			_canvas = new ManagedCanvas (wrapper, this, surface_width, surface_height, _buffer);
		}
		
		internal static ISurface Create(Wrapper wrapper, int surface_width, int surface_height, IntPtr backbuffer)
		{
			return new ManagedSurface(wrapper, surface_width, surface_height, backbuffer);
		}

		private void _finishPixels()
		{
			var unsafe_len = _surface_width * _surface_height;
			System.Runtime.InteropServices.Marshal.Copy(_buffer.Data.ByteArray, 0, _backbuffer, unsafe_len*4);
			ArrayPool<byte>.Shared.Return (_buffer.Data.ByteArray);
		}

		void IDisposable.Dispose ()
		{
			// The flag keeps a second Dispose from copying again or returning the array twice.
			if (!_is_disposed) {
				_finishPixels ();
				_is_disposed = true;
			}
		}
	}
}
