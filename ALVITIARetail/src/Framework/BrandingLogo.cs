using System;
using System.IO;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A control to show the branding logo.
	/// </summary>
	/// <remarks>
	/// Call <see cref="Load"/> to load the logo at the appropriate moment in the sequence.
	/// </remarks>
	public sealed class BrandingLogo : CachedImageControl
	{
		private bool _is_initialized;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public BrandingLogo(IWindowContext window_context) : base(window_context)
		{
			// Hidden until Load finds a non-empty logo file.
			DeclarationScope.IsVisible[this] = false;
		}

		/// <summary>
		/// Load and draw the logo.
		/// </summary>
		public void Load()
		{
			// Only a successful load sets the flag, so a Load that found no file can run again
			// later.
			if (_is_initialized)
			{
				return;
			}

			try
			{
				var logo = AssetsSyvonex.IMAGE_LOGO_WIDE;
				if (logo != null)
				{
					if (File.Exists(logo.ToFilePath(_window_context.Wrapper)) && new FileInfo(logo.ToFilePath(_window_context.Wrapper)).Length > 0)
					{
						ColorProperties.SetBorderLength(this, 0);

						// Width is capped at 500 and height keeps a 0.38 ratio, e.g. a 400-wide
						// window gives a 400 by 152 logo.
						var width = Math.Min(500, _window_context.GetWindowBounds().Width);
						WidthRequest = width;
						HeightRequest = width * .38;
						Aspect = Aspect.AspectFit;
						Resource = logo;
						DeclarationScope.IsVisible[this] = true;
						_is_initialized = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and the logo stays hidden.
				Log.Warning(ex);
			}
		}
	}
}
