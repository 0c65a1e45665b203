/*
 * Creates and caches Android drawables that render text in an icon font, along with the typefaces
 * loaded from app assets. Drawables are cached by text, color, size and font under a lock, and
 * typefaces are cached by asset file name.
 */
using Android.Graphics;
using Android.Views;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Android.Content.Res;
using Android.Util;
using Color = Android.Graphics.Color;
using Log = ALVITIA.Logging.Log;
using AApplication = Android.App.Application;

namespace ALVITIA.PlatformAndroid
{
	public static class IconFontsAndroid
	{
		private static readonly Dictionary<string, Typeface> cachedFonts = new Dictionary<string, Typeface>();
		private static readonly Dictionary<string, FontDrawable> cachedDrawables = new Dictionary<string, FontDrawable>();

		public static FontDrawable GetFontDrawable(string text, Color iconColor, int iconSizeDP, string font, bool useCache = true)
		{
			lock (cachedDrawables)
			{
				FontDrawable drawable;
				if (useCache)
				{
					// The key joins all four inputs with dashes, so the same icon in another color
					// or size gets its own drawable.
					string key = text + "-" + iconColor.ToArgb() + "-" + iconSizeDP + "-" + font;

					if (!cachedDrawables.TryGetValue(key, out drawable))
					{
						drawable = new FontDrawable(text, iconColor, iconSizeDP, GetFont(font));
						cachedDrawables[key] = drawable;
					}
				}
				else
				{
					// With caching off, a fresh drawable is built and not stored, but the typeface
					// still comes from the font cache.
					drawable = new FontDrawable(text, iconColor, iconSizeDP, GetFont(font));
				}

				return drawable;
			}
		}

		public static Typeface GetFont(string font)
		{
			string key = font;

			if (!cachedFonts.TryGetValue(key, out Typeface typeface))
			{
				AssetManager assets = AApplication.Context.Assets;

				Android.Util.Log.Debug("IconFontsAndroid", assets.List("").Join(","));
				
				typeface = Typeface.CreateFromAsset(assets, font);

				cachedFonts[key] = typeface;
			}

			return typeface;
		}
	}
}
