using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public partial class ProgressDialog2 : ALVITIA.Forms.DialogControl, ALVITIA.Forms.IPermissionsDisable
	{
		private readonly Func<bool> _is_running;
		private readonly string _key;


		public Forms.TextControl Label => text_title;
		public ProgressBar ProgressBar => progressbar;


		/// <summary>
		/// Opens only through Start or StartCaching; isRunning is polled by the loops to decide
		/// when the dialog closes.
		/// </summary>
		private ProgressDialog2(Forms.IWindowContext window_context, string title, string key, Func<bool> isRunning)
			: this(new XamlParamaters(window_context), "#please wait")
		{
			this._is_running = isRunning;
			this._key = key;


			if (global::Platform.Is(UserInterface.PC))
			{
				this.DialogPlacement = Forms.DialogPlacement.Center;
				this.WidthRequest = 400;
			}
			else
			{
				this.DialogPlacement = Forms.DialogPlacement.PageBottom;
			}


			this.text_title.Text = title ?? String.Empty;
		}


		/// <summary>
		/// The user cannot close the dialog while the work is still running.
		/// </summary>
		protected override bool _isDialogClosable()
		{
			return _is_running() == false;
		}
		/// <summary>
		/// Runs load_func on a pool thread under an estimated-progress dialog and hands the result
		/// to done_func on the main thread. The key argument is not used for the cache name; the
		/// duration cache is always "deserialize_plan".
		/// </summary>
		public static void LoadWithProgress<T>(Forms.IWindowContext window_context, string key, Func<T> load_func, Action<T> done_func)
		{
			Tasks.Forget(Task.Run(() =>
			{
				bool is_loaded = false;

				StartCaching(window_context, "#please wait", "deserialize_plan", () => is_loaded == false, out _);

				var res = load_func();
				// Flipping this ends the caching loop, which then closes the dialog.
				is_loaded = true;

				Device.BeginInvokeOnMainThread(() =>
				{
					done_func?.Invoke(res);
				});
			}));
		}

		/// <summary>
		/// In test mode no dialog opens and send_progress does nothing.
		/// </summary>
		public static void Start(Forms.IWindowContext window_context, string title, string key, Func<bool> isRunning, out Action<(double min, double max, double current, string message)> send_progress)
		{
			if (global::Platform.TestMode)
			{
				send_progress = Events.Empty<(double min, double max, double current, string message)>;
				return;
			}

			title = title ?? String.Empty;
			key = key ?? String.Empty;

			ProgressDialog2 dialog = null;
			(double min, double max, double current, string message) initial_progress = default;

			// Progress sent before the dialog exists is kept (only the latest value) and replayed
			// once it is created on the main thread.
			send_progress = parameters =>
			{
				if (dialog is object)
				{
					dialog.SendProgress(parameters);
				}
				else
				{
					initial_progress = parameters;
				}
			};

			Device.BeginInvokeOnMainThread(() =>
			{
				dialog = new ProgressDialog2(window_context, title, key, isRunning);

				// A default tuple (no message, min 0) is not replayed.
				if (String.IsNullOrEmpty(initial_progress.message) == false || initial_progress.min != 0)
				{
					dialog.SendProgress(initial_progress);
				}
				window_context.GetNavigation().OpenDialog(dialog);

				Tasks.Forget(Task.Run(async () =>
				{
					await dialog.StartTimeoutLoop();
				}));
			});
		}
		/// <summary>
		/// Shows a dialog whose progress is estimated from how long earlier runs with the same key
		/// took.
		/// </summary>
		public static void StartCaching(Forms.IWindowContext window_context, string title, string key, Func<bool> isRunning, out Action<string> send_progress)
		{
			if (global::Platform.TestMode)
			{
				send_progress = Events.Empty<string>;
				return;
			}

			title = title ?? String.Empty;
			key = key ?? String.Empty;

			ProgressDialog2 dialog = null;
			string initial_title = null;

			// Titles are marshalled to the main thread, so the dialog and initial_title are only
			// touched there; empty titles are ignored.
			send_progress = progress_title =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (String.IsNullOrEmpty(progress_title) == false)
					{
						if (dialog is object)
						{
							dialog.text_title.Text = progress_title;
						}
						else
						{
							initial_title = progress_title;
						}
					}
				});
			};

			Device.BeginInvokeOnMainThread(() =>
			{
				dialog = new ProgressDialog2(window_context, title, key, isRunning);

				if (initial_title is object)
				{
					dialog.text_title.Text = initial_title;
				}

				window_context.GetNavigation().OpenDialog(dialog);

				Tasks.Forget(Task.Run(async () =>
				{
					await dialog.StartCachingBasedLoop();
				}));
			});
		}

		private async Task StartCachingBasedLoop()
		{
			// One cache file per key holds the last estimated duration in milliseconds.
			string cache_file = System.IO.Path.Combine(_wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "progress_" + _key);


			long duration_max = 0;
			try
			{
				duration_max = System.IO.File.ReadAllText(cache_file).ToLong();
			}
			catch (Exception ex)
			{
				Log.Warning(ex);
			}
			var startTime = DateTime.UtcNow;

			// Values outside 100 ms to 10 min fall back to 10 s, which also covers a missing or
			// unreadable file.
			if (duration_max <= 100
				|| duration_max >= 600000)
			{
				// if the file contained no value or something is really wrong
				duration_max = 10000;
			}


			while (_is_running.Invoke())
			{
				var nowTime = DateTime.UtcNow;
				long duration_elapsed = (long)(nowTime - startTime).TotalMilliseconds;
				// The bar wraps around when the run takes longer than the estimate, e.g. 12000 ms
				// elapsed with a 10000 ms estimate shows 20%.
				duration_elapsed %= duration_max;

				SendProgress((0, duration_max, duration_elapsed, null));


				await Task.Delay(70); // next progress soon (around 14fps)
			}


			Device.BeginInvokeOnMainThread(() =>
			{
				this.CloseDialog();
			});


			var stopTime = DateTime.UtcNow;


			try
			{
				long currentDuration = (long)(stopTime - startTime).TotalMilliseconds;
				if (currentDuration != duration_max)
				{
					// Averaging old and new: an estimate of 10000 and a run of 4000 store 7000.
					// Estimates of 1000 or below are replaced outright.
					if (duration_max > 1000)
					{
						// as the loaded duration may not be the actual task duration and it may vary,
						// we cache something in between to adapt slowly over many runs
						currentDuration = (duration_max + currentDuration) / 2;
					}

					System.IO.File.WriteAllText(cache_file, currentDuration.ToString());
				}
			}
			catch (Exception ex)
			{
				Log.Warning(ex);
			}
		}
		private async Task StartTimeoutLoop()
		{
			while (_is_running.Invoke())
			{
				await Task.Delay(100); // do NOT update the progress too often: this causes heavy lag for reasons
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				this.CloseDialog();
			});
		}

		public void SendTitle(string title)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				this.text_title.Text = title;
			});
		}
		/// <summary>
		/// Underscores are doubled in the title, presumably so they show literally.
		/// </summary>
		public void SendProgress((double min, double max, double current, string message) e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (String.IsNullOrEmpty(e.message) == false)
				{
					this.text_title.Text = (e.message ?? String.Empty).Replace("_", "__");
				}

				// A value of 0, min or max does not move the bar, and min == max would divide by
				// zero.
				if (e.current != 0 && e.current != e.max && e.current != e.min && e.min != e.max)
				{
					this.progressbar.Progress = (e.current - e.min) / (e.max - e.min);
				}
			});
		}
	}
}
