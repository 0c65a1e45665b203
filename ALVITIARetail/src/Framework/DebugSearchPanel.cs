/*
 * Provides a debug panel that evaluates a typed expression against the app's rule context and
 * shows the result, any error and any log lines raised meanwhile. The service creates one panel
 * per window context. The panel lays out a grid with an output area on top and an entry, a counter
 * and a send button below. Completing the entry and pressing the button run the same handler. It
 * clears the entry, evaluates the text, and renders the output as HTML in a web view on Android or
 * as plain text elsewhere. Each non-empty submission then increments the counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework.Interfaces;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public class DebugSearchException : Exception
	{
		public DebugSearchException(string message) : base(message) { }
	}

	public sealed class StandardDebugSearchPanelService : BaseService, IDebugSearchPanelService
	{
		BaseDebugSearchPanel IDebugSearchPanelService.CreateDebugSearchPanel(IWindowContext window_context)
		{
			return new StandardDebugSearchPanel(window_context);
		}
	}

	public class StandardDebugSearchPanel : BaseDebugSearchPanel, IWindowContextReference
	{
		readonly IWindowContext _window_context;

		TextEditControl _entry { get; }
		TextButton _button { get; }
		TextControl _counter { get; }
		/// <summary>
		/// Holds a WebView on Android and a TextControl otherwise; the handler tests its runtime
		/// type to choose how to render.
		/// </summary>
		View _output { get; }

		protected Wrapper _wrapper => _window_context.Wrapper;

		public StandardDebugSearchPanel(IWindowContext window_context)
		{
			_window_context = window_context;

			_entry = new TextEditControl(_window_context)
			{
				Text = string.Empty,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				AutomationId = "debug-search-entry",
				StyleId = "debug-search-entry",
				HeightRequest = 28,
				CompletedCommand = new Command(() => _handleDebugSearchAsync().Forget())
			};

			_button = new TextButton(_window_context)
			{
				Text = "Send",
				BackgroundColorNormal = Color.FromHex("#8B0000"),
				TextColorNormal = Color.White,
				FontSize = 10,
				AutomationId = "debug-search-button",
				StyleId = "debug-search-button",
				HeightRequest = 28,
				ClickedCommand = new Command(() => _handleDebugSearchAsync().Forget())
			};

			_counter = new TextControl(_window_context)
			{
				TextColorNormal = AppStyle.ToolbarForegroundColor,
				Text = 0.ToString(),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				WidthRequest = 16,
				AutomationId = "debug-search-counter",
				StyleId = "debug-search-counter"
			};

			// The web view goes into the grid directly, while the text output is wrapped in a
			// scroll view so long results can scroll.
			View content;

			if (global::Platform.Is(OperatingSystem.Android))
			{
				_output = new WebView()
				{
					Source = new HtmlWebViewSource() { Html = "" },
					AutomationId = "debug-search-output-html",
					StyleId = "debug-search-output-html"
				};

				content = _output;
			}
			else
			{
				_output = new TextControl(_window_context)
				{
					LineBreakMode = LineBreakMode.WordWrap,
					TextColorNormal = Color.Black,
					BackgroundColor = AppStyle.DefaultEntryBackgroundColor,
					Text = string.Empty,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Start,
					WidthRequest = 24,
					AutomationId = "debug-search-output",
					StyleId = "debug-search-output",
					FontSize = 8
				};

				content = new ScrollView() { Content = _output };
			}

			// Row 0 takes the remaining height for the output, and row 1 sizes to the controls.
			// Column 0 stretches for the entry, while the counter and button columns size to their
			// content.
			RowDefinitions = new RowDefinitionCollection()
			{
				{ new RowDefinition () { Height = GridLength.Star } },
				{ new RowDefinition () { Height = GridLength.Auto } }
			};

			ColumnDefinitions = new ColumnDefinitionCollection()
			{
				{ new ColumnDefinition () { Width = GridLength.Star } },
				{ new ColumnDefinition () { Width = GridLength.Auto } },
				{ new ColumnDefinition () { Width = GridLength.Auto } }
			};

			BackgroundColor = Color.FromHex("#FF6347");
			ColumnSpacing = 5;
			RowSpacing = 5;
			Padding = 5;

			// Positions are given as column, row: the entry, counter and button share row 1. The
			// output spans columns 0 to 2 of row 0.
			Children.Add(_entry, 0, 1);
			Children.Add(_button, 2, 1);
			Children.Add(_counter, 1, 1);
			Children.Add(content, 0, 3, 0, 1);

			_entry.SetMaster(this, MasterSlaveRelationshipType.Direct);
			_button.SetMaster(this, MasterSlaveRelationshipType.Direct);
			_counter.SetMaster(this, MasterSlaveRelationshipType.Direct);
			content.SetMaster(this, MasterSlaveRelationshipType.Direct);
		}

		IWindowContext IWindowContextReference.GetWindowContext()
		{
			return _window_context;
		}

		public override void UpdateVisibility()
		{
			// Visibility is read from the command input setting on each call, so a changed setting
			// shows on the next update.
			DeclarationScope.IsVisible[this] = (bool)_wrapper.Settings().Get(FrameworkSettings.DebugIsCommandInputVisible);
		}

		async Task _handleDebugSearchAsync()
		{
			// Empty or whitespace-only input returns at once, without evaluating, logging or
			// counting.
			string? text = _entry.Text?.Trim();

			if (!string.IsNullOrEmpty(text))
			{
				Log.Information($"Perform Debug Search: {text}");

				// The entry is cleared before the first await, so a second press during evaluation
				// finds it empty and does nothing.
				_entry.Text = string.Empty;

				try
				{
					string? output = "";
					// Collects every log call made during evaluation. The message function is
					// invoked right away, so its text is captured when the log call happens.
					List<(string log, uint p, string s)> logs = new List<(string log, uint p, string s)>();

					try
					{
						var source = new ExpressionSource
						{
							WindowContext = _window_context,
							ClassName = "BaseDebugSearchPanel",
							MethodName = nameof(_handleDebugSearchAsync),
						};

						AppRuleContext context = new AppRuleContext(_wrapper, _window_context, ServerIdentifier.Default, source);
						context.AddLogHandler(delegate (string l, uint p, Func<string?> s_func)
						{
							logs.Add((l, p, s_func()));
						});

						// The input is wrapped in braces before evaluation, e.g. "a = 1; a + 1" is
						// passed as "{ a = 1; a + 1 }".
						object? expr_output = await ExpressionInterpreter.EvaluateCodeAsync(context, "{ " + text + " }");
						Log.Debug($"Expression evaluation: {text}");

						output += ExpressionHelper.FormatForDebugOutput(expr_output);
					} 
					catch (Exception ex)
					{
						// An evaluation error is appended as its full exception text, with a blank
						// line before it only when output already holds text.
						output += output.Length > 0 ? "\n\n" : "";
						output += $"{ex}";
					}

					output = output.ToUnicodeLettersAndAscii();

					Log.Debug($"DebugSearchOutput updating: {output}");

					if (_output is TextControl tc)
					{
						StringBuilder sb = new StringBuilder();

						// In the plain-text view the Output and Log sections appear only when they
						// have content. Each log entry is written as log_p: s on its own line.
						if (output.Length > 0)
						{
							sb.Append("Output:\n");
							sb.Append(output);
						}

						if (logs.Count > 0)
						{
							if (sb.Length > 0)
							{
								sb.Append("\n\n");
							}

							sb.Append("Log:\n");

							foreach((string log, uint p, string s) tuple in logs)
							{
								(string log, uint p, string s) = tuple;
								sb.Append($"{log}_{p}: {s}\n");
							}
						}

						tc.Text = sb.ToString();
					}

					if (_output is WebView wv)
					{
						// The HTML view always writes the Output heading and a pre block, even for
						// empty output. Log entries become table rows.
						StringBuilder sb = new StringBuilder();
						sb.Append("Output:\n");
						sb.Append("<pre>");
						sb.Append(output);
						sb.Append("</pre>");
						if (logs.Count > 0)
						{
							if (sb.Length > 0)
							{
								sb.Append("<br><br>");
							}

							sb.Append("Log:\n");
							sb.Append("<table>");

							foreach ((string log, uint p, string s) tuple in logs)
							{
								(string log, uint p, string s) = tuple;
								sb.Append($"<tr><th>{log}</th><th>{p}</th><td><pre>{s}</pre></td></tr>");
							}

							sb.Append("</table>");
						}

						wv.Source = new HtmlWebViewSource() { Html = sb.ToString() };
					}

					Log.Debug($"DebugSearchOutput updated.");
				}
				finally
				{
					// This runs in a finally block, so the counter advances for every non-empty
					// submission even if rendering throws.
					DebugSearchCount++;

					Log.Debug($"DebugSearchCounter updating: from {_counter.Text} to {DebugSearchCount}");
					_counter.Text = DebugSearchCount.ToString();
					Log.Debug($"DebugSearchCounter updated: {DebugSearchCount}");
				}
			}
		}
	}
}
