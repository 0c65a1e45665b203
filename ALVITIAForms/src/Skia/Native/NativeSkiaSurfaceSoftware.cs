/*
 * Draws straight into the caller's backbuffer, since the raster surface is created over that
 * memory as premultiplied BGRA with 4 × width bytes per row.
 */
using System;
using SkiaSharp;

namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaSurfaceSoftware : NativeSkiaSurface
	{
		public NativeSkiaSurfaceSoftware (SKSurface surface, int surface_width, int surface_height, IntPtr backbuffer) : base (surface, surface_width, surface_height, backbuffer)
		{
		}

		public static bool TryCreate (int surface_width, int surface_height, IntPtr backbuffer, out ISurface out_surface)
		{
			// A null result from SKSurface.Create makes TryCreate return false.
			var surface = SKSurface.Create (new SKImageInfo (surface_width, surface_height, SKColorType.Bgra8888, SKAlphaType.Premul), backbuffer, 4 * surface_width);
			if (surface != null) {
				out_surface = new NativeSkiaSurfaceSoftware (surface, surface_width, surface_height, backbuffer);
			} else {
				out_surface = null;
			}
			return out_surface != null;
		}

		/// <summary>
		/// There is nothing to copy, because the pixels are already in the backbuffer.
		/// </summary>
		protected override void _finishPixels ()
		{
		}
	}
}
