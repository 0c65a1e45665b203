/*
 * Token-driven busy overlay for a window. Each window id gets one cached WindowProgressHandler.
 * Its Start and Stop calls add or remove tokens on the main thread, and the overlay is visible
 * while any token runs. Every Start gives its token a rising serial value and launches a
 * background watchdog. The watchdog ends when the token is stopped or restarted, and after 40
 * seconds it logs the stack captured at Start and stops the token itself.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Forms.Properties;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class WindowProgressOverlay : Layout<View>
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly BoxView _background;
		private readonly TextControl _text;
		private readonly CachedImageControl _image;

		private static readonly int _image_height = 150;

		public WindowProgressOverlay(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			_background = new BoxView()
			{
				Color = global::Platform.Is(UserInterface.MATERIAL) ? Color.Black : Color.FromRgba(0, 0, 0, 0),
				Opacity = global::Platform.Is(UserInterface.MATERIAL) ? 0 : 1,
			};
			_text = new TextControl(window_context)
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 16
			};
			_image = new CachedImageControl(window_context)
			{
				WidthRequest = _image_height,
				HeightRequest = _image_height,
				Resource = AssetsForms.IMAGE_LOADING3
			};
			Children.Add(_background);
			Children.Add(_text);
			Children.Add(_image);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			_background.Layout(new Rectangle(x, y, width, height));

			var size = _image_height;
			// Example: for a 400x800 area the image sits at (x+125, y+325) and the 30-unit text
			// line starts at y+485.
			_image.Layout(new Rectangle(x + (width - size) / 2, y + (height - size) / 2, size, size));

			_text.Layout(new Rectangle(x, y + (height - size) / 2 + size + 10, width, 30));
		}
	}

	public static class WindowProgressHandlerExtensions
	{
		/// <summary>
		/// Keyed by window id, so repeated lookups for the same window return the same handler.
		/// </summary>
		private static readonly AtomicCache<long, WindowProgressHandler> _cache = AtomicCache.Create<long, WindowProgressHandler>();
		public static WindowProgressHandler GetWindowProgressHandler(this IWindowContext window_context)
		{
			return _cache.Get(window_context.Wrapper, window_context.GetId(), () => new WindowProgressHandler(window_context));
		}
	}


	public sealed class WindowProgressHandler
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		/// <summary>
		/// Incremented on every state change; watchdog loops re-read the token dictionary only
		/// after it has moved.
		/// </summary>
		private long _check_running_generation;
		/// <summary>
		/// Shared predefined tokens, so different callers can start and stop the same progress
		/// entry.
		/// </summary>
		public static readonly WindowProgressToken TokenPageNavigation = (WindowProgressToken)923202238243923L;
		public static readonly WindowProgressToken TokenIsRefreshing = (WindowProgressToken)342314342323423L;
		public static readonly WindowProgressToken TokenSearch = (WindowProgressToken)12389382432434L;
		/// <summary>
		/// Static, so serial values keep rising across all handlers; a later Start always receives
		/// a larger value.
		/// </summary>
		static private WindowProgressTokenValue _max_token_value = (WindowProgressTokenValue)0L;
		private readonly WindowProgressOverlay _overlay;
		/// <summary>
		/// Both dictionaries are replaced as a whole, so background loops read a complete snapshot
		/// while the main thread swaps in a new one.
		/// </summary>
		private ImmutableDictionary<WindowProgressToken, (string trace, WindowProgressTokenValue valid_for)> _running_tokens = ImmutableDictionary<WindowProgressToken, (string, WindowProgressTokenValue)>.Empty;
		private ImmutableDictionary<WindowProgressToken, string> _token_texts = ImmutableDictionary<WindowProgressToken, string>.Empty;

		internal WindowProgressHandler(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
			_overlay = new WindowProgressOverlay(window_context);
		}

		public bool IsRunning(WindowProgressToken token)
		{
			return _running_tokens.ContainsKey(token);
		}

		/// <summary>
		/// Texts are kept per token and are cleared once no token is running.
		/// </summary>
		public void SetText(WindowProgressToken token, string text)
		{
			_token_texts = _token_texts.SetItem(token, text);
		}

		public void Start(WindowProgressToken token)
		{
			// The outer check skips dispatching for a running token, and the main-thread lambda
			// repeats it because state can change before it runs. The 20 ms Wait may return before
			// the lambda has run, so the token can still be absent right after Start.
			if (_running_tokens.ContainsKey(token) == false)
			{
				MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
					{
						if (_running_tokens.ContainsKey(token) == false)
						{
							var new_max_token_value = (long)_max_token_value + 1;
							_max_token_value = (WindowProgressTokenValue)new_max_token_value;
							var token_value = (WindowProgressTokenValue)new_max_token_value;
							// Captured here so that a hang report shows who started the token.
							var trace = Environment.StackTrace;
							_running_tokens = _running_tokens.SetItem(token, (trace, token_value));
							_handleStateChanged();
							// The watchdog runs on the thread pool and is not awaited.
							Task.Run(() =>
							{
								_loop(token, trace, token_value);
							}).Forget();
						}
					}
				).Wait(TimeSpan.FromMilliseconds(20));
			}
		}

		public void Stop(WindowProgressToken token)
		{
			if (_running_tokens.ContainsKey(token))
			{
				MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
					{
						if (_running_tokens.ContainsKey(token))
						{
							_running_tokens = _running_tokens.Remove(token);
							_handleStateChanged();
						}
					}
				).Wait(TimeSpan.FromMilliseconds(20));
			}
		}

		private void _loop(WindowProgressToken token, string trace, WindowProgressTokenValue given_token_value)
		{
			var is_sending = true;
			long generation = -1;
			bool isStillRunning()
			{
				// A generation of -1 forces the first check. Example: Start leaves generation 1;
				// Stop removes the token and bumps it to 2; the next check then finds no entry and
				// the loop ends.
				if (_check_running_generation != generation)
				{
					generation = _check_running_generation;
					// A mismatched valid_for means the token was stopped and started again, and
					// the newer loop takes over.
					if (_running_tokens.TryGetValue(token, out var t) && given_token_value == t.valid_for)
					{
						// True only for the most recently started token among those still running.
						is_sending = _running_tokens.Values.MaxBy(v => v.valid_for).valid_for == given_token_value;
						return true;
					}
					return false;
				}

				return true;
			}
			var inter_timer = Stopwatch.StartNew();
			var max_time = TimeSpan.FromSeconds(40);

			while (isStillRunning())
			{
				var _just_for_breaking_points = is_sending;
				Thread.Sleep(TimeSpan.FromMilliseconds(1000));
				// The timer spans the whole loop rather than each sleep, so a token left running
				// ends after about 41 one-second checks; Stop then dispatches the removal to the
				// main thread.
				if (inter_timer.Elapsed > max_time)
				{
					Log.Fatal($"Hang during progress token loop: token = {token}, trace: \n \n{trace}");
					Stop(token);
					return;
				}
			}
		}

		private void _handleStateChanged()
		{
			_check_running_generation++;
			// Overlay visibility depends only on whether any token is running.
			DeclarationScope.IsVisible[_overlay] = _running_tokens.Count != 0;
			if (_running_tokens.Count == 0)
			{
				_token_texts = _token_texts.Clear();
			}
		}

		/// <summary>
		/// The overlay is created once per handler; callers are responsible for placing it in the
		/// window.
		/// </summary>
		internal WindowProgressOverlay GetOverlay()
		{
			return _overlay;
		}
	}
}
