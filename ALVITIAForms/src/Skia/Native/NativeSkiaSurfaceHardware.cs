/*
 * Renders on the GPU through an OpenGL-backed Skia surface on framebuffer 0. When finished, it
 * reads the result back into the caller's backbuffer as premultiplied BGRA with 4 × width bytes
 * per row.
 */
using System;
using SkiaSharp;

namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaSurfaceHardware : NativeSkiaSurface
	{
		private readonly GRContext _gl_context;

		public NativeSkiaSurfaceHardware (GRContext gl_context, SKSurface surface, int surface_width, int surface_height, IntPtr backbuffer) : base (surface, surface_width, surface_height, backbuffer)
		{
			_gl_context = gl_context;
		}

		/// <summary>
		/// Any failure, including a null context or surface, is raised as an exception so the catch
		/// logs it and the method returns false. The render target is disposed in every case. The
		/// GL context is disposed only when no surface was built, because a built surface keeps it
		/// until _releaseResources.
		/// </summary>
		public static bool TryCreate (int surface_width, int surface_height, IntPtr backbuffer, out ISurface out_surface)
		{
			out_surface = null;
			GRContext gl_context = null;
			GRBackendRenderTarget gl_render_target = null;
			try {
				gl_context = GRContext.Create (GRBackend.OpenGL);
				if (gl_context == null) {
					throw new ArgumentNullException ("context");
				}
				var gl_framebufferinfo = new GRGlFramebufferInfo (0, SKColorType.Rgba8888.ToGlSizedFormat ());
				gl_render_target = new GRBackendRenderTarget (surface_width, surface_height, 0, 1, gl_framebufferinfo);
				var surface_hardware = SKSurface.Create (gl_context, gl_render_target, GRSurfaceOrigin.BottomLeft, SKColorType.Rgba8888);
				if (surface_hardware != null) {
					out_surface = new NativeSkiaSurfaceHardware (gl_context, surface_hardware, surface_width, surface_height, backbuffer);
				} else {
					throw new ArgumentNullException (nameof (surface_hardware));
				}
			} catch (Exception ex) {
				Log.Warning (ex);
			} finally {
				gl_render_target?.Dispose ();
				if (out_surface == null) {
					gl_context?.Dispose ();
				}
			}
			return out_surface != null;
		}

		/// <summary>
		/// The GPU context of a created surface lives as long as the surface and is released after it.
		/// </summary>
		protected override void _releaseResources ()
		{
			_gl_context.Dispose ();
		}

		protected override void _finishPixels ()
		{
			var image_info = new SKImageInfo (_surface_width, _surface_height, SKColorType.Bgra8888, SKAlphaType.Premul);
			_surface.ReadPixels (image_info, _backbuffer, 4 * _surface_width, 0, 0);
		}
	}
}
