/*
 * Takes and picks photos for the app and stores each result at the path that a caller-supplied
 * PhotoStorageInstructions factory gives. TakePhoto chooses between an in-app CameraDialog and the
 * Plugin.Media camera, based on platform and a locally stored setting. Both paths write the image
 * bytes to the target file. They then re-encode it through _applyQuality with Android's
 * BitmapFactory, and finish with HandleFileSavedAsync. Picked photos are moved or copied without
 * re-encoding. Plugin calls run on the main thread, and the surrounding work runs on a
 * fire-and-forget task that logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public class StandardCameraService : BaseCameraService
	{
#region Public Properties

		/// <summary>
		/// Replaces a CompressionQuality of 0, which both capture paths and _applyQuality treat as
		/// unset.
		/// </summary>
		public int DefaultJpegQuality => 75;

#endregion


#region Public Methods

		/// <summary>
		/// Returns true for the plugin camera and false for the in-app dialog.
		/// </summary>
		public override bool ShouldUseExternalCamera()
		{
			// iOS and UWP always use the plugin camera, so the stored setting is never read or
			// created on them.
			if (Platform.Is(OperatingSystem.Xamarin_iOS)) return true;
			if (Platform.Is(OperatingSystem.Xamarin_Forms_UWP)) return true;

			// Note: this might not actually be true. It might work to use internal camera
			// on older os versions.
			if ((int)Android.OS.Build.VERSION.SdkInt < 21) return true; 

			// Writes "INTERNAL" locally if the setting is absent, so only an explicitly stored
			// "EXTERNAL" selects the plugin camera on Android.
			return _wrapper.Settings().GetOrEnsureExists(
				FrameworkSettings.CameraImplementation, () => "INTERNAL",
				new SettingsStorageParameters
				{
					Priority = SettingsPriority.High,
					Storage = SettingsStorage.Local,
					Differentiated = new DifferentiatedParameters[1]
				}) == "EXTERNAL";
		}

		public override void PickPhoto(ALVITIA.Forms.IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, PhotoPickOptions options)
		{
			// Task.Run moves the work off the caller, and Forget discards the task, so every
			// failure must be caught inside.
			Tasks.Forget(Task.Run(async () =>
			{
				// A picker failure is shown to the user and turned into null, which skips the loop
				// below.
				IReadOnlyList<Plugin.Media.Abstractions.MediaFile> files = await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
				{
					try
					{
						return await Plugin.Media.CrossMedia.Current.PickPhotosAsync();
					}
					catch (Exception ex)
					{
						Log.Fatal(ex);
						Dialogs.OpenMessageBox(window_context, ex);
						return null;
					}
				});

				if (files != null)
				{
					foreach (var file in files)
					{
						// The try sits around each file, so one failed file is reported while the
						// remaining files are still stored.
						try
						{
							if (file == null)
							{
								Log.Warning("File is null?");
								continue;
							}

							// The factory is called once per file, so each picked photo gets its
							// own target path and its own completion handling.
							var storage_instructions = get_storage_instructions();

							// Note: This avoids an out of memory error on createContentFromURI
							if (!string.IsNullOrEmpty(file.Path))
							{
								// When a path exists, the picked file is moved rather than copied;
								// picked photos are never re-encoded or rotated.
								_wrapper.Get<IStorageFileService>().TryMove(file.Path, storage_instructions.FullPath);
							}
							else // Use standard approach if we don't have access to the path.
							{
								using (var target_stream = _wrapper.Get<IStorageFileService>().OpenStream(storage_instructions.FullPath, FileMode.Create, FileAccess.Read | FileAccess.Write))
								{
									await file.GetStream().CopyToAsync(target_stream);
								}
							}

							await storage_instructions.HandleFileSavedAsync();
						}
						catch (Exception ex)
						{
							Log.Fatal(ex);
							Dialogs.OpenMessageBox(window_context, ex);
						}
					}
				}
				return;
			}));
		}

		public override void TakePhoto(ALVITIA.Forms.IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options)
		{
			if (ShouldUseExternalCamera())
			{
				TakePhotoExternal(window_context, get_storage_instructions, scale, options);
			}
			else
			{
				TakePhotoInternal(window_context, get_storage_instructions, scale, options);
			}
		}

		protected void TakePhotoInternal(
			ALVITIA.Forms.IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options)
		{
			// This mutates the caller's options object, so the dialog below also sees the
			// defaulted quality.
			if (options.CompressionQuality == 0) options.CompressionQuality = DefaultJpegQuality;

			MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
			{
				window_context.GetNavigation().OpenDialog(() =>
				{
					var dialog = new CameraDialog(window_context, options);

					dialog.PhotoTakenCommand = new AsyncCommand<PhotoTakenEventArgs>(async (PhotoTakenEventArgs e) =>
					{
						try
						{
							// Any non-empty self-test state counts as a running test.
							bool tests_running = !string.IsNullOrEmpty((string)window_context.Wrapper.Settings().Get(Tests.TestsSettings.SelfTestsState));
							if (tests_running)
							{
								var b_map = Skia.JpegDecoder.Decode(e.Bytes);
								if (b_map != null)
								{
									using (var color_array = new Skia.ImageColorArray(b_map))
									{
										var pixels = color_array.ColorArray;
										int width = b_map.Width;
										int height = b_map.Height;

										// Blur neighbouring pixel colors together.
										for (int x = 0; x < width - 1; x++)
										{
											// Each pixel becomes the mean of its 2x2 block with
											// the right and lower neighbours. For example, reds of
											// 10, 20, 30 and 40 give 25. The last row and column
											// are left unchanged. The right and lower neighbours
											// are not yet visited by the x-then-y loop, so every
											// mean uses original values.
											for (int y = 0; y < height - 1; y++)
											{
												var col11 = pixels[(y + 0) * width + x];
												var col12 = pixels[(y + 1) * width + x];
												var col21 = pixels[(y + 0) * width + (x + 1)];
												var col22 = pixels[(y + 1) * width + (x + 1)];

												col11 = new Skia.DrawColor(
													(byte)((col11.Red + col12.Red + col21.Red + col22.Red) / 4),
													(byte)((col11.Green + col12.Green + col21.Green + col22.Green) / 4),
													(byte)((col11.Blue + col12.Blue + col21.Blue + col22.Blue) / 4),
													col11.Alpha);

												pixels[(y + 0) * width + x] = col11;

											}
										}
									}
								}
							}

							// Steps run in this order: write the raw bytes, re-encode them,
							// rotate, set the comment, then notify. _applyQuality decodes from the
							// file, so it needs the bytes on disk first.
							var storage_instructions = get_storage_instructions();

							using (var target_stream = _wrapper.Get<IStorageFileService>().OpenStream(storage_instructions.FullPath, FileMode.Create, FileAccess.Read | FileAccess.Write))
							{
								await target_stream.WriteAsync(e.Bytes, 0, e.Bytes.Length);
							}

							_applyQuality(storage_instructions, options.CompressionQuality);
							_applyRotation(storage_instructions.FullPath, e.RotationDegrees);

							storage_instructions.Comment = e.Comment;

							await storage_instructions.HandleFileSavedAsync();
						}
						catch (Exception ex)
						{
							// Errors are only logged here; no message box is shown from the
							// dialog's command.
							Log.Fatal(ex);
						}
					});

					return dialog;
				});
			});
		}

		/// <summary>
		/// Does nothing in this class; overriding types can rotate the saved file in place.
		/// </summary>
		public virtual void _applyRotation(string target_path, int rotation_degrees)
		{ }

		/// <summary>
		/// Re-encodes the file at the given JPEG quality and logs the size before and after, plus
		/// the elapsed time. For example, 3,145,728 bytes is reported as 3.00 MB.
		/// </summary>
		private void _applyQuality(PhotoStorageInstructions storage_instructions, int compression_quality)
		{
			var reports = new List<string>();

			try
			{
				long bytes = new FileInfo(storage_instructions.FullPath).Length;
				reports.Add($"Old file size: {bytes / 1024.0 / 1024.0:0.00} MB");
			}
			catch (Exception ex) { Log.Warning(ex); }

			var sw = Stopwatch.StartNew();
			// A quality of 0 becomes 75, so callers that skipped the default still get a valid
			// value.
			if (compression_quality == 0) compression_quality = DefaultJpegQuality;
			try
			{
				// The bitmap is fully decoded and re-encoded in memory before the target is
				// overwritten. Decoding from a file that was already emptied would have nothing to read.
				using (var bitmap = Android.Graphics.BitmapFactory.DecodeFile(storage_instructions.FullPath))
				{
					if (bitmap == null) throw new InvalidDataException("Unable to decode jpeg.");
					using (var stream = new MemoryStream())
					{
						// If Compress returns false, the file keeps its original bytes.
						if (bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, compression_quality, stream))
						{
							File.WriteAllBytes(storage_instructions.FullPath, stream.ToArray());
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Kitkat seems to fail sometimes at this due to out of memory exceptions, but catch them all anyway.
				Log.Fatal($"Android: Failed to save jpeg with reduced quality: {ex}");
			}

			// Force garbage collection
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

			sw.Stop();
			try
			{
				long bytes = new FileInfo(storage_instructions.FullPath).Length;
				reports.Add($"New file size: {bytes / 1024.0 / 1024.0:0.00} MB");
			}
			catch (Exception ex) { Log.Warning(ex); }

			Log.Important($"Apply quality took {sw.ElapsedMilliseconds} ms. {reports.Join(", ")}");
		}

		#endregion

		/// <summary>
		/// Uses Plugin.Media to capture. It substitutes a static picture when tests run, on an
		/// Apple simulator and on UWP, then moves or copies and re-encodes the result.
		/// </summary>
		protected void TakePhotoExternal(
			ALVITIA.Forms.IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options)
		{
			if (options.CompressionQuality == 0) options.CompressionQuality = DefaultJpegQuality;

			Tasks.Forget(Task.Run(async () =>
			{
				try
				{
					Plugin.Media.Abstractions.MediaFile file = await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
					{
						var media_options = new Plugin.Media.Abstractions.StoreCameraMediaOptions()
						{
							Directory = Platform.ApplicationDetails.AppNameShort, // This is the album on ios
							Name = $"temp.jpg",
							PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full,
							CompressionQuality = options.CompressionQuality
						};

						// A scale of 0.9 or more captures full size. Smaller values become a
						// percentage: 0.5 gives 50, and a negative scale clamps to 0.
						if (scale >= 0.9)
						{
							media_options.PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full;
						}
						else
						{
							media_options.PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom;
							media_options.CustomPhotoSize = (int)((scale * 100).Clamp(0, 100));
						}

						// Note: The simulator doesn't offer fake camera photo shooting with this plugin.
						// And this crashes the app. So we work around that here with this hack. This might need updates in the future.
						bool tests_running = !string.IsNullOrEmpty((string)window_context.Wrapper.Settings().Get(Tests.TestsSettings.SelfTestsState));
						if (tests_running || (Platform.HardwareDetails.Manufacturer == "APPLE" && Platform.HardwareDetails.ModelName.Contains("Simulator")))
						{
							// The substitute MediaFile has a null path, so it takes the
							// stream-copy branch below instead of TryMove.
							return new Plugin.Media.Abstractions.MediaFile(null, () => _wrapper.Get<IStorageFileService>().OpenStream(_getIphoneSimulatorPicture(), FileMode.Open, FileAccess.Read));
						}

						// Also Windows doesn't have a camera.
						if (Platform.Is(OperatingSystem.Xamarin_Forms_UWP))
						{
							return new Plugin.Media.Abstractions.MediaFile(null, () => _wrapper.Get<IStorageFileService>().OpenStream(_getIphoneSimulatorPicture(), FileMode.Open, FileAccess.Read));
						}
					
						return await Plugin.Media.CrossMedia.Current.TakePhotoAsync(media_options);
					});

					// A null file, as when no photo is returned, ends the task without calling the
					// storage factory.
					if (file == null)
					{
						Log.Warning("File is null?");
						return;
					}

					var storage_instructions = get_storage_instructions();

					// Note: This avoids an out of memory error on createContentFromURI
					if (!string.IsNullOrEmpty(file.Path))
					{
						_wrapper.Get<IStorageFileService>().TryMove(file.Path, storage_instructions.FullPath);
					}
					else // Use standard approach if we don't have access to the path.
					{
						using (var target_stream = _wrapper.Get<IStorageFileService>().OpenStream(storage_instructions.FullPath, FileMode.Create, FileAccess.Read | FileAccess.Write))
						{
							await file.GetStream().CopyToAsync(target_stream);
						}
					}

					// Unlike the internal path, no rotation or comment is applied here.
					_applyQuality(storage_instructions, options.CompressionQuality);
					await storage_instructions.HandleFileSavedAsync();
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
				}
			}));
		}

		/// <summary>
		/// Logs when the bundled picture is missing but still returns its path, so the failure
		/// surfaces later when the stream is opened.
		/// </summary>
		private string _getIphoneSimulatorPicture()
		{
			string path = AssetsForms.IPHONE_SIMULATOR_STATIC_PICTURE.ToFilePath(_wrapper);
			if (!File.Exists(path))
			{
				Log.Fatal("unable to find iphone simulator picture.");
			}
			return path;
		}
	}
}
