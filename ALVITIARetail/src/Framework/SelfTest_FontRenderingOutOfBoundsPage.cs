/*
 * Checks that text rendering stays within its target buffer instead of throwing when the text is
 * far larger than the buffer. It then saves the rendered result as a test shop asset per server
 * for manual inspection. When the page appears, _testFontRenderingAsync renders into a 400x50
 * buffer, encodes it as BMP, writes it into a selftests folder under the external app directory,
 * and hands each file to the PhotoControl. Success is reported after every server's done_callback
 * has run; exceptions are logged and reported as failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Skia;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_FontRenderingOutOfBoundsPage : BasePageControl
	{
		private readonly PhotoControl _photo_control;
		private readonly Action<bool> _on_result;
		private readonly Action<string> _on_log;

		public SelfTest_FontRenderingOutOfBoundsPage(ALVITIA.Forms.IWindowContext window_context, string title, Action<bool> on_result, Action<string> on_log) : base(window_context, title)
		{
			this._on_result = on_result;
			this._on_log = on_log;
			this.IsDeserializable = false;

			this._photo_control = new PhotoControl(window_context);
			this.Content = new ScrollView() { Content = this._photo_control };

			// Exceptions from rendering, encoding or creating the folder land in this catch.
			// Errors in the save loop are caught inside _testFontRenderingAsync itself.
			this.Appeared.Add(999, async () =>
			{
				try
				{
					await this._testFontRenderingAsync();
				}
				catch (Exception e)
				{
					on_log($"{e}");
					on_result(false);
				}
			});
		}

		private async Task _testFontRenderingAsync()
		{
			// create buffer
			var thumbnail_width = 400;
			var thumbnail_height = 50;
			this._on_log($"The thumbnail dimensions were calculated: {thumbnail_width}x{thumbnail_height} ");
			// Four bytes per pixel: 4 * 400 * 50 = 80,000 bytes, all zero at the start.
			var buf_smaller = new ImageBuffer(new ImageData() { ByteArray = new byte[4 * thumbnail_width * thumbnail_height] }, thumbnail_width, thumbnail_height);
			this._on_log($"The image buffer for the thumbnail was allocated.");

			// draw text
			this._on_log($"Will start font rendering now.");
			// Because max_size_nullable is null, only the 400x50 buffer size is given as a bound.
			// At font size 9 with word wrap from (5, 5), the long text needs far more than 50
			// pixels of height, which is the overflow case under test.
			PrimitiveFontRendering.DrawText(
					wrapper: this._wrapper,
					buffer_width: buf_smaller.Width,
					buffer_height: buf_smaller.Height,
					offset: new DrawPointI(5, 5),
					max_size_nullable: null,
					text: "Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet. Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet.",
					typeface: DrawTypeface.DEFAULT,
					font_size: 9,
					font_color: (DrawColor) Color.FromHex("#DBFF7F"),
					line_break_mode: LineBreakMode.WordWrap,
					alignment_horizontal: TextAlignment.Start,
					draw_character: (offset, character, typeface, font_size, font_color) =>
					{
						// Each glyph is drawn with no clip area, so glyphs that fall past the
						// buffer edge must be handled inside DrawCharacter without indexing
						// outside buf_smaller.
						PrimitiveFontRendering.DrawCharacter(
							wrapper: this._wrapper,
							buffer: buf_smaller,
							offset: offset,
							clip_area_nullable: null,
							character: character,
							typeface: typeface,
							font_size: font_size,
							font_color: font_color
						);
					}
				);
			this._on_log($"Font rendering was successful.");

			// Write bmp to disk to inspect manually
			var dir_selftests = System.IO.Path.Combine(this._wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "selftests");
			Directory.CreateDirectory(dir_selftests);

			// encode
			this._on_log($"Will start bmp encoder now.");
			// The BMP bytes are produced once here and then written again for each server below.
			BmpEncoder.Encode(buf_smaller, out var bmp_smaller);
			this._on_log($"Bmp encoder was successful.");

			// save
			try
			{
				var tasks = new List<Task>();
				foreach(var server in this._wrapper.Get<ServerService>().GetAll())
				{
					// Each server gets a file named after a random number, so files from different
					// servers and runs sit side by side.
					var filepath = System.IO.Path.Combine(dir_selftests, new Random().NextLong().ToString() + ".jpg");
					this._on_log($"Write to disk: {filepath}");
					File.WriteAllBytes(filepath, bmp_smaller);
					this._on_log($"Done writing to disk: {filepath}");

					var photo_args = new PhotoSavedEventArgs(fullpath: filepath);
					// This source is completed only in done_callback, so WhenAll waits for every
					// server's handling to finish. With no servers, the list is empty and the test
					// passes at once.
					var tcs = new TaskCompletionSource<bool>();
					tasks.Add(tcs.Task);
					await this._photo_control.HandlePhotoAsync<ShopAssetModel>(
						server_id: server.ServerId,
						photo_args: photo_args,
						initial_values_callback: shop_asset =>
						{
							shop_asset.shop_asset_name = "TEST";
							shop_asset.user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_id_default;
						},
						on_save_values_callback: null,
						done_callback: async () =>
						{
							this._on_log("Text Rendering saved: " + this._photo_control.GetPhotos().Select(p => p.Row.guid).Join(", "));
						
							tcs.SetResult(true);
						}
					);
				}
				await Task.WhenAll(tasks);


				// Success is posted to the main thread, while the catch below reports failure from
				// whatever context the loop was running on.
				Device.BeginInvokeOnMainThread(() =>
				{
					this._on_result(true);
				});
			}
			catch (Exception e)
			{
				// Failures while writing or handing over files stop here and do not reach the
				// Appeared handler's catch.
				this._on_log($"{e}");
				this._on_result(false);
			}
		}
	}
}
