/*
 * Splits a PDF into one JPEG per page with Android's PdfRenderer, sized to the screen width, and
 * reports each page to an optional listener as it is written. Initialize installs it as the shared
 * PDF helper only on API 21 and later, where that renderer exists.
 */
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Print;
using Android.Print.Pdf;
using ALVITIA.Framework;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using static Android.Graphics.Pdf.PdfRenderer;
using static ALVITIA.Framework.PdfHelper;

namespace ALVITIA.PlatformAndroid
{
	public class AndroidPdfHelper : IPdfHelper
	{
		public async Task<List<PdfPage>> Split(Wrapper wrapper, string fullPath, ISplitListener listener)
		{
			var result = new List<PdfPage>();
			var fileDescriptor = ParcelFileDescriptor.Open(new Java.IO.File(fullPath), ParcelFileMode.ReadOnly);
			var renderer = new Android.Graphics.Pdf.PdfRenderer(fileDescriptor);

			var dirTemp = System.IO.Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "pdf-temp");
			Directory.CreateDirectory(dirTemp);

			// The random prefix (1 to 998) keeps files from separate calls apart in the shared
			// pdf-temp folder, though two calls can draw the same one.
			var randomNumber = new Random().Next(1, 999);
			var prefix = randomNumber.ToString();

			var pageWidth = wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenWidth;
			for (int i = 0; i < renderer.PageCount; i++)
			{
				Page currentPage = renderer.OpenPage(i);

				var scaledWidth = (int)(AppStyle.DisplayScale(wrapper) * pageWidth);
				// Height keeps the page's aspect ratio; e.g. screen width 360, scale 2 and a
				// 600x900 page give a 720x1080 bitmap.
				var scaledHeight = (int)(AppStyle.DisplayScale(wrapper) * currentPage.Height * pageWidth / currentPage.Width);

				using (var bitmap = Android.Graphics.Bitmap.CreateBitmap(scaledWidth, scaledHeight, Android.Graphics.Bitmap.Config.Argb8888))
				{
					// JPEG has no alpha, so the page is drawn onto white.
					bitmap.EraseColor(Android.Graphics.Color.White);
					currentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

					var fullPathPage = System.IO.Path.Combine(dirTemp, prefix + "-" + i.ToString() + ".jpg");

					using (var streamScaled = global::Wrappers.LatestInstance.Get<IStorageFileService>().OpenStream(fullPathPage, FileMode.Create, FileAccess.Write))
					{
						await bitmap.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, streamScaled);
					}

					currentPage.Close();

					// Width and Height are the page's own size, not the bitmap's; PageNumber is
					// zero-based.
					var page = new PdfPage()
					{
						FullPath = fullPathPage,
						PageNumber = i,
						Width = currentPage.Width,
						Height = currentPage.Height
					};
					result.Add(page);
					listener?.AddPage(page);
				}
			}

			renderer.Close();

			return result;
		}

		public static void Initialize()
		{
			if ((int)Build.VERSION.SdkInt >= 21)
			{
				ALVITIA.Framework.PdfHelper.Instance = new AndroidPdfHelper();
			}
		}
	}
}
