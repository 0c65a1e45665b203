using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Surfaces.
	/// </summary>
	public static class Surfaces
	{
		/// <summary>
		/// Create the specified wrapper, surface_width, surface_height and backbuffer.
		/// </summary>
		/// <param name="wrapper">Wrapper.</param>
		/// <param name="surface_width">Surface width.</param>
		/// <param name="surface_height">Surface height.</param>
		/// <param name="backbuffer">Backbuffer.</param>
		public static ISurface Create(Wrapper wrapper, int surface_width, int surface_height, IntPtr backbuffer)
		{
			// Native Skia is tried first when enabled. A null result falls back to the managed
			// surface.
			if (SkiaPlatform.USE_NATIVE_SKIA)
			{
				var native_surface = ALVITIA.Skia.Native.NativeSkiaSurface.Create(surface_width, surface_height, backbuffer);
				if (native_surface != null)
				{
					return native_surface;
				}
			}

			var managed_surface = ALVITIA.Skia.Managed.ManagedSurface.Create(wrapper, surface_width, surface_height, backbuffer);
			if (managed_surface != null)
			{
				return managed_surface;
			}
			
			// Null means neither the native nor the managed surface could be created, so callers
			// must check for it.
			return null;
		}
	}
}
