/*
 * Takes a photo automatically when the page appears and stores a copy of it as a test shop asset
 * on every configured server. Control passes from the Appeared handler to _startCamera, which
 * opens the camera on the main thread. The photo callback then calls _savePhotoAsync, which does
 * the per-server work on a background task. The result is reported as true once each server's
 * done_callback has run; an exception at any stage is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_CameraPhotoPage : BasePageControl
	{
		/// <summary>
		/// This control is also the page content, and its GetPhotos list is logged after each
		/// server's save.
		/// </summary>
		private readonly PhotoControl _photo_control;
		private readonly Action<bool> _on_result;
		private readonly Action<string> _on_log;

		public SelfTest_CameraPhotoPage(ALVITIA.Forms.IWindowContext window_context, Action<bool> on_result, Action<string> on_log) : base(window_context, "Camera Photo Test Page")
		{
			this._on_result = on_result;
			this._on_log = on_log;
			this.IsDeserializable = false;

			this._photo_control = new PhotoControl(window_context);
			this.Content = new ScrollView() { Content = this._photo_control };

			this.Appeared.Add(999, () =>
			{
				try
				{
					this._startCamera();
				}
				catch (Exception e)
				{
					on_log($"{e}");
					on_result(false);
				}
			});
		}

		private void _startCamera()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					this._window_context.TakePhoto(
						save_photo: async pf =>
						{
							await this._savePhotoAsync(pf);
						},
						take_options: new PhotoTakeOptions()
						{
							EnableTextEditComment = true,
							AutoTakePicture = true,
						});
				}
				catch (Exception e)
				{
					this._on_log($"{e}");
					this._on_result(false);
				}
			});
		}

		private async Task _savePhotoAsync(PhotoSavedEventArgs photo_args)
		{
			// call in a new task, so that multiple call stacks can have worked finished up to this point
			Tasks.Forget(Task.Run(async () =>
			{
				try
				{
					var tasks = new List<Task>();
					foreach (var server in this._wrapper.Get<ServerService>().GetAll())
					{
						// Each server gets its own copy, named by appending to the original path;
						// for example "p.jpg" becomes "p.jpg_server-3.jpg" for server 3. The
						// comment is carried over unchanged.
						var photo_args_server = new PhotoSavedEventArgs(fullpath: photo_args.FullPath + "_server-" + server.ServerId + ".jpg", comment: photo_args.Comment);
						this._wrapper.Get<IStorageFileService>().TryCopy(photo_args.FullPath, photo_args_server.FullPath);

						// The completion source is completed only inside done_callback, so the
						// WhenAll below waits for every server's callback to run, whatever
						// HandlePhotoAsync itself awaits. If a callback never runs, no result is
						// reported from here.
						var tcs = new TaskCompletionSource<bool>();
						tasks.Add(tcs.Task);
						await this._photo_control.HandlePhotoAsync<ShopAssetModel>(
							server_id: server.ServerId,
							photo_args: photo_args_server,
							initial_values_callback: shop_asset =>
							{
								shop_asset.shop_asset_name = "TEST";
								shop_asset.user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_id_default;
							},
							on_save_values_callback: null,
							done_callback: async () =>
							{
								this._on_log("Photo saved: " + server.DisplayName + " " + this._photo_control.GetPhotos().Select(entry => entry.Row.guid).Join(", "));

								tcs.SetResult(true);
							}
						);
					}

					// With no servers, the task list is empty and WhenAll completes at once, so
					// the test reports success without saving anything.
					await Task.WhenAll(tasks);

					// Success is posted to the main thread, while the catch below calls _on_result
					// directly from the background task.
					Device.BeginInvokeOnMainThread(() =>
					{
						this._on_result(true);
					});
				}
				catch (Exception e)
				{
					this._on_log($"{e}");
					this._on_result(false);
				}
			}));
		}

	}
}
