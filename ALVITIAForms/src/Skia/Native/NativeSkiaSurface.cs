/*
 * The base for surfaces that draw through Skia: it holds an SKSurface and builds a
 * NativeSkiaCanvas over it. Create tries a GPU-backed surface when SkiaPlatform.USE_HARDWARE_SKIA
 * is set and otherwise falls back to a raster one, returning null if neither can be made. On
 * disposal, _finishPixels lets the subclass move rendered pixels to the backbuffer while the Skia
 * surface is still alive. Only after that are the surface and any extra resources released.
 */
using System;
using SkiaSharp;
using XColor = Xamarin.Forms.Color;

namespace ALVITIA.Skia.Native
{
	public abstract class NativeSkiaSurface : ISurface, IDisposable
	{
		protected readonly SKSurface _surface;
		protected readonly int _surface_width;
		protected readonly int _surface_height;
		protected readonly IntPtr _backbuffer;
		protected readonly NativeSkiaCanvas _canvas;
		private bool _is_disposed;

		protected abstract void _finishPixels();

		/// <summary>
		/// Runs after the Skia surface is released, for what a subclass holds beside it.
		/// </summary>
		protected virtual void _releaseResources () { }


		public ICanvas Canvas => _canvas;


		public NativeSkiaSurface (SKSurface surface, int surface_width, int surface_height, IntPtr backbuffer)
		{
			_surface = surface;
			_surface_width = surface_width;
			_surface_height = surface_height;
			_backbuffer = backbuffer;

			_canvas = new NativeSkiaCanvas (surface_width, surface_height, _surface);
		}

		public static ISurface Create (int surface_width, int surface_height, IntPtr backbuffer)
		{
			if (SkiaPlatform.USE_HARDWARE_SKIA) {
				if (NativeSkiaSurfaceHardware.TryCreate (surface_width, surface_height, backbuffer, out var surface_hardware)) {
					return surface_hardware;
				}
			}
			if (NativeSkiaSurfaceSoftware.TryCreate (surface_width, surface_height, backbuffer, out var surface_software)) {
				return surface_software;
			}
			return null;
		}

		void IDisposable.Dispose ()
		{
			if (!_is_disposed) {
				_finishPixels ();
				_surface?.Dispose ();
				_releaseResources ();
				_is_disposed = true;
			}
		}
	}
}
