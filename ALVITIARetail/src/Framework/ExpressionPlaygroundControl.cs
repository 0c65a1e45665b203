/*
 * Shows a panel where the user types expression code, picks a module, a server and a log
 * verbosity, runs the code, and reads the timing, the captured log lines and the result. Saved
 * snippets live in a SavedCode instance. It is read from a settings value as JSON and merged with
 * database rows when the control gets a parent, and it is written back to both on Save. The up and
 * down buttons step CodeCurrent through CodeList, and _updateButtons recomputes the title and the
 * enabled states from the list index of CodeCurrent after each change. Most handlers return early
 * while _saved_code is still null, but the text-changed handler and the select-box commands
 * dereference it with ! and so rely on loading having finished.
 */
using ALVITIA.AppFramework;
using ALVITIA.AppFramework.Database.Access;
using ALVITIA.AppFramework.Expressions;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Logging;
using ALVITIA.Expressions;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The UI for testing expression code in the app.
	/// </summary>
	public sealed class ExpressionPlaygroundControl : FrameControl
	{
		#region Nested Types

		/// <summary>
		/// The persisted shape of the playground state; with opt-in serialization, only the members
		/// marked JsonProperty are written to or read from JSON.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public sealed class SavedCode
		{
			[JsonProperty("code_list")]
			public readonly List<string> CodeList = new List<string>();
			[JsonProperty("code_current")]
			public string CodeCurrent = string.Empty;
			[JsonProperty("module_name")]
			public string Module = "app";
			[JsonProperty("server_id")]
			public long ServerId = 1L;
			[JsonProperty("logverbosity")]
			public string LogVerbosity = "ERROR_0";

			/// <summary>
			/// Normalizes in place: it adds a default snippet only if the list starts empty, trims
			/// CodeCurrent and every entry, drops later duplicates while keeping the first
			/// occurrence, then removes the empty entry. Example: ["a ", " a", "", "b"] becomes
			/// ["a", "", "b"] after deduplication and ["a", "b"] after the removal; a list holding
			/// only blank entries ends up empty.
			/// </summary>
			internal void Trim()
			{
				// Guard the code list.
				if (this.CodeList.Count == 0)
				{
					this.CodeList.Add("getusersall().count()");
				}

				// Apply trimming and remove duplicates.
				var all_codes = new HashSet<string>();
				this.CodeCurrent = (this.CodeCurrent ?? string.Empty).Trim();
				for (var index = 0; index < this.CodeList.Count; index++)
				{
					this.CodeList[index] = (this.CodeList[index] ?? string.Empty).Trim();
					if (all_codes.Contains(this.CodeList[index]))
					{
						this.CodeList.RemoveAt(index);
						// Steps back so the element that shifted into this slot after RemoveAt is
						// examined too.
						index--;
						continue;
					}
					all_codes.Add(this.CodeList[index]);
				}

				// Ensure we aren't using saved empty values.
				this.CodeList.Remove(string.Empty);
			}

			/// <summary>
			/// Runs synchronously despite returning a Task. It appends each non-blank database code
			/// that is not already listed, and a failure is only logged, so the list loaded from
			/// settings is still used and still trimmed.
			/// </summary>
			internal Task MergeFromDatabaseAsync(Wrapper wrapper)
			{
				try
				{
					var playground_codes = wrapper.Get<ExpressionPlaygroundService>().GetAll();
					foreach (var code in playground_codes)
					{
						var existing_code = (code.expression_playground_code ?? string.Empty).Trim();
						if (!string.IsNullOrEmpty(existing_code))
						{
							if (!this.CodeList.Contains(existing_code))
							{
								this.CodeList.Add(existing_code);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}

				this.Trim();
				return Task.CompletedTask;
			}

			/// <summary>
			/// Pulls the database codes into the list first, then inserts a row for each listed
			/// code the database lacks. An exception is logged and ends the loop, so rows saved
			/// before it remain saved.
			/// </summary>
			internal async Task MergeIntoDatabaseAsync(Wrapper wrapper)
			{
				this.Trim();
				try
				{
					var playground_codes = wrapper.Get<ExpressionPlaygroundService>().GetAll();
					// Holds every trimmed database code, including the empty one, so that those
					// codes are not inserted again below.
					var all_codes = new HashSet<string>();
					foreach (var playground_code in playground_codes)
					{
						var existing_code = (playground_code.expression_playground_code ?? string.Empty).Trim();
						all_codes.Add(existing_code);
						if (!string.IsNullOrEmpty(existing_code) && !this.CodeList.Contains(existing_code))
						{
							this.CodeList.Add(existing_code);
						}
					}
					// Unknown means "not resolved yet", so the server lookup happens at most once
					// per call and only when some code actually needs saving.
					var server_id = ServerIdentifier.Unknown;

					foreach (var code in this.CodeList)
					{
						// Don't save the code if it already exists.
						if (all_codes.Contains(code))
						{
							continue;
						}

						// Only call this once as it has I/O.
						if (server_id == ServerIdentifier.Unknown)
						{
							var server = wrapper.Get<ServerService>().GetAll().Where(s => s.ServerId != ServerIdentifier.Primary && s.IsAuthenticated(wrapper)).FirstOrDefault();
							// Falls back in order: the first authenticated non-primary server,
							// then any non-primary server, then the default ping server, then
							// Legacy.
							server_id = server?.ServerId ?? wrapper.Get<ServerService>().GetAll().Where(s => s.ServerId != ServerIdentifier.Primary).FirstOrDefault()?.ServerId ?? wrapper.Get<ServerService>().GetDefaultServerForPing()?.ServerId ?? ServerIdentifier.Legacy;
						}

						// Save it.
						var playground = new ExpressionPlaygroundModel(TableInstance.Create(wrapper, server_id))
						{
							expression_playground_user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid,
							expression_playground_code = code
						};
						await playground.SaveAsync();
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			}
		}
		#endregion

		#region Fields

		private readonly ExpressionPlaygroundOverlay _parent;
		private readonly DelegateLayout _layout;
		private readonly TextControl _title;
		private readonly IconButton _button_hide;
		private readonly IconButton _button_up;
		private readonly IconButton _button_down;
		private readonly TextButton _button_save;
		private readonly TextButton _button_execute;
		private readonly SelectBox _selectbox_module;
		private readonly SelectBox _selectbox_server;
		private readonly SelectBox _selectbox_logverbosity;
		private readonly TextEditMultilineControl _textarea_code;
		private readonly TextEditMultilineControl _textarea_output;
		/// <summary>
		/// Null until _loadDataAsync finishes; the UI treats null as "still loading" and disables
		/// the controls.
		/// </summary>
		private SavedCode? _saved_code;

		#endregion

		#region Creation

		public ExpressionPlaygroundControl(IWindowContext window_context, ExpressionPlaygroundOverlay parent)
			: base(window_context)
		{
			_parent = parent;
			_title = new TextControl(window_context)
			{
				FontSize = 14F,
				TextColorNormal = Color.Black,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center
			};
			_button_hide = new IconButton(window_context, true)
			{
				BackgroundColorNormal = Color.FromHex("#b7b7b7"),
				SizeRequest = 20,
				FontIcon = AssetsForms.FONT_ICON_CLEAR_BLACK,
				ClickedCommand = new AsyncCommand(async () => await parent.SetExpanded(false))
			};
			_button_up = new IconButton(window_context, true)
			{
				ColorType = ColorType.Disabled,
				SizeRequest = 20,
				FontIcon = AssetsForms.FONT_ICON_CHEVRON_UP_WHITE,
				ClickedCommand = new AsyncCommand(async () => await this._goUpOrDownAsync(-1))
			};
			_button_down = new IconButton(window_context, true)
			{
				ColorType = ColorType.Disabled,
				SizeRequest = 20,
				FontIcon = AssetsForms.FONT_ICON_CHEVRON_DOWN_WHITE,
				ClickedCommand = new AsyncCommand(async () => await this._goUpOrDownAsync(1))
			};
			_button_save = new TextButton(window_context)
			{
				ColorType = ColorType.Disabled,
				ClickedCommand = new AsyncCommand(async () => await this._saveCodeAsync()),
				Text = "Save"
			};
			_button_execute = new TextButton(window_context)
			{
				ColorType = ColorType.Primary,
				ClickedCommand = new AsyncCommand(async () => await this._executeCodeAsync()),
				Text = "Execute"
			};
			_textarea_code = new TextEditMultilineControl(window_context)
			{
				TextChangedCommand = new AsyncCommand<TextChangedEventArgs>(async (e) => await this._handleTextChanged(e.NewTextValue))
			};
			_textarea_output = new TextEditMultilineControl(window_context);
			_selectbox_module = new SelectBox(window_context)
			{
				Source = OptionSource.Create(
					() => new Dictionary<OptionKey, string>
					{
						{ "app", "app" },
						{ "ticket", "ticket" },
						{ "request", "request" },
					},
					() => (OptionKey)string.Empty
				),
				OptionSelectedCommand = new Command<OptionSelectedEventArgs>((e) => this._saved_code!.Module = (string)e.NewOptionKey!)
			};
			_selectbox_server = new SelectBox(window_context)
			{
				Source = OptionSource.Create(
					() => this._wrapper.Get<ServerService>().GetAll().ToDictionarySafe((s) => (OptionKey)s.ServerId.ToString(), (s) => s.DisplayName),
					() => (OptionKey)string.Empty
				),
				OptionSelectedCommand = new Command<OptionSelectedEventArgs>((e) => this._saved_code!.ServerId = (long)e.NewOptionKey!)
			};
			// Each key is an "ERROR_" or "DEBUG_" prefix followed by the maximum importance, and
			// _executeCodeAsync parses both parts.
			_selectbox_logverbosity = new SelectBox(window_context)
			{
				Source = OptionSource.Create(
					() => new Dictionary<OptionKey, string>
					{
						{ "ERROR_0", "Errors only" },
						{ "DEBUG_0", "Debug 0" },
						{ "DEBUG_1", "Debug 1" },
						{ "DEBUG_2", "Debug 2" },
						{ "DEBUG_3", "Debug 3" },
						{ "DEBUG_4", "Debug 4" },
						{ "DEBUG_5", "Debug 5" },
					},
					() => (OptionKey)string.Empty
				),
				OptionSelectedCommand = new Command<OptionSelectedEventArgs>((e) => this._saved_code!.LogVerbosity = (string)e.NewOptionKey!)
			};
			_layout = new DelegateLayout(window_context, this.InternalLayoutChildren)
			{
				InputTransparent = true,
				CascadeInputTransparent = false,
				BackgroundColor = Color.FromHex("#d4e8f2"),
				Padding = 10F,
				Children =
				{
					_title,
					_button_hide,
					_button_up,
					_button_down,
					_button_save,
					_button_execute,
					_textarea_code,
					_textarea_output,
					_selectbox_module,
					_selectbox_server,
					_selectbox_logverbosity
				}
			};
			this.Padding = 0F;
			this.BorderColorType = FrameBorderColorType.Primary;
			this.Content = _layout;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Builds a rule context for the chosen module, attaches a log handler that collects
		/// filtered messages, then parses and evaluates CodeCurrent. The output area receives the
		/// elapsed time, the log lines and the result, or the exception text. The stopwatch wraps
		/// only the evaluation, so a parse error reports 0.0 ms.
		/// </summary>
		private async Task _executeCodeAsync()
		{
			// Ensure we can run the code.
			if (_saved_code is null)
			{
				return;
			}

			// Get the code.
			var code = _saved_code.CodeCurrent ?? string.Empty;

			// Create the expression.
			var output_strings = new List<string>();
			var sw_execution = new Stopwatch();
			string output;
			try
			{
				var server_id = (ServerIdentifier)_saved_code.ServerId;
				IExpression expression;
				ExpressionContextBase context;
				// Any module string other than "ticket" or "request" gets the app context.
				switch (_saved_code.Module)
				{
					case "ticket":
						context = new Models.TicketRuleContext(this._wrapper, this._window_context, server_id, default, null);
						break;
					case "request":
						context = new Models.RequestRuleContext(this._wrapper, this._window_context, server_id, default, null);
						break;
					default:
						context = new Models.AppRuleContext(this._wrapper, this._window_context, server_id, default);
						break;
				}
				context.DirectLoggingEnabled = false;

				var debug = _saved_code.LogVerbosity.StartsWith("DEBUG_");
				// "DEBUG_3" gives debug true and a maximum of 3, which keeps messages of every
				// level with importance up to 3. "ERROR_0" gives debug false and a maximum of 0,
				// which keeps only non-DEBUG messages with importance 0 or lower.
				var max_verbosity = _saved_code.LogVerbosity.ReplaceStart("DEBUG_", "").ReplaceStart("ERROR_", "").ToInteger();
				context.AddLogHandler((level, importance, message_func) =>
				{
					if (importance <= max_verbosity)
					{
						if (debug || level != "DEBUG")
						{
							// message_func is invoked only for kept messages, so filtered messages
							// are never formatted.
							output_strings.Add($"[{level} {importance}] {message_func()}\n");
						}
					}
				});
				expression = ExpressionParser.Parse(context, code);

				// Evaluate the expression.
				sw_execution.Start();
				object? result = await ExpressionInterpreter.EvaluateExpressionAsync(context, expression);
				sw_execution.Stop();

				output = result.FormatForDebugOutput();
			}
			catch (Exception ex)
			{
				output = $"{ex}";
			}

			// Output the result.
			_textarea_output.Text = $"{sw_execution.ElapsedMilliseconds:0.0} ms\n\n{output_strings.Join()}\n{output}".Trim();
		}

		/// <summary>
		/// Tracks every edit so the title, Save and Execute follow the editor; a snippet edited
		/// away from its list text shows as unsaved.
		/// </summary>
		private Task _handleTextChanged(string? value)
		{
			_saved_code!.CodeCurrent = value ?? string.Empty;
			this._updateButtons();
			return Task.CompletedTask;
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (this.Parent is not null)
			{
				// Loading starts each time the control is attached and is not awaited;
				// _loadDataAsync itself does nothing once _saved_code is set.
				_loadDataAsync().Forget();
			}
		}

		private async Task _loadDataAsync()
		{
			if (_saved_code is null)
			{
				// With _saved_code still null, this call disables the controls while the load
				// runs.
				this._updateButtons();

				// Load in the code.
				await Task.Run(async () =>
				{
					// Load it initially from settings.
					_saved_code = this._wrapper.Settings().Get(ExpressionSettings.PlaygroundCode).Value.FromJson<SavedCode>() ?? new SavedCode();

					// Merge it with what's in the database.
					await _saved_code.MergeFromDatabaseAsync(this._wrapper);
				});

				// Set options.
				_selectbox_module.SelectedOptionKey = (OptionKey)_saved_code.Module;
				_selectbox_server.SelectedOptionKey = (OptionKey)_saved_code.ServerId;
				_selectbox_logverbosity.SelectedOptionKey = (OptionKey)_saved_code.LogVerbosity;

				// Load the code.
				this._loadCode();

				// Update the buttons.
				this._updateButtons();
			}
		}

		private void _loadCode()
		{
			if (_saved_code is null)
			{
				return;
			}

			_textarea_code.Text = _saved_code.CodeCurrent;
		}

		/// <summary>
		/// Trims the list and appends CodeCurrent if it is non-empty and not yet listed. It then
		/// refreshes the buttons, so the title shows the new index and Save disables. Finally, on a
		/// background thread, it merges into the database before writing settings, so the stored
		/// JSON also includes codes pulled from the database.
		/// </summary>
		private async Task _saveCodeAsync()
		{
			if (_saved_code is null)
			{
				return;
			}

			// Add it to the code list if we need to.
			await Task.Run(() =>
			{
				_saved_code.Trim();
				if (!string.IsNullOrEmpty(_saved_code.CodeCurrent))
				{
					if (_saved_code.CodeList.IndexOf(_saved_code.CodeCurrent) == -1)
					{
						_saved_code.CodeList.Add(_saved_code.CodeCurrent);
					}
				}
			});

			// Update the buttons.
			this._updateButtons();

			// Save the code within a task on a background thread.
			await Task.Run(async () =>
			{
				// Save the code in the database too.
				await _saved_code.MergeIntoDatabaseAsync(_wrapper);

				// Save the code.
				this._wrapper.Settings().Set(ExpressionSettings.PlaygroundCode, _saved_code.ToJson()!);
			});
		}

		/// <summary>
		/// Moves CodeCurrent by diff_index within CodeList. Example: in ["a","b","c"], "b" moves up
		/// to "a". An unsaved current snippet jumps to the last entry on up or the first entry on
		/// down.
		/// </summary>
		private async Task _goUpOrDownAsync(int diff_index)
		{
			if (_saved_code is null)
			{
				return;
			}
			if (diff_index == 0)
			{
				return;
			}

			// Go through the code list.
			await Task.Run(() =>
			{
				// Trim the list first.
				_saved_code.Trim();

				var index = _saved_code.CodeList.IndexOf(_saved_code.CodeCurrent);
				if (index == -1)
				{
					if (diff_index < 0)
					{
						index = _saved_code.CodeList.Count - 1;
					}
					else if (diff_index > 0)
					{
						index = 0;
					}
				}
				else
				{
					index += diff_index;
				}
				// Stepping past either end sets CodeCurrent to empty, which counts as unsaved, so
				// the next step wraps: from "c", down gives empty, and down again gives "a".
				_saved_code.CodeCurrent = (index >= 0) && (index < _saved_code.CodeList.Count) ? _saved_code.CodeList[index] : string.Empty;
			});
			this._loadCode();

			// Update the buttons.
			this._updateButtons();
		}

		/// <summary>
		/// Execute needs non-empty code, and Save needs code that is non-blank and not already
		/// listed. Up is enabled except on index 0, unsaved code included, and Down is enabled for
		/// any listed entry, even the last one, since stepping off the end yields empty code. The
		/// server and verbosity selects are not toggled here.
		/// </summary>
		private void _updateButtons()
		{
			if (_saved_code is null)
			{
				_button_execute.SetIsEnabledScoped(false);
				_button_save.SetIsEnabledScoped(false);
				_button_up.SetIsEnabledScoped(false);
				_button_down.SetIsEnabledScoped(false);
				_selectbox_module.SetIsEnabledScoped(false);
				return;
			}

			// Show the index
			var index = _saved_code.CodeList.IndexOf(_saved_code.CodeCurrent);
			_title.Text = $"Snippet {(index == -1 ? "(unsaved)" : $"{index}")}";

			// Update the buttons.
			_button_execute.SetIsEnabledScoped(!string.IsNullOrEmpty(_saved_code.CodeCurrent));
			_button_save.SetIsEnabledScoped((index == -1) && !string.IsNullOrEmpty(_saved_code.CodeCurrent?.Trim()));
			_button_up.SetIsEnabledScoped(index != 0);
			_button_down.SetIsEnabledScoped((index >= 0) && (index < _saved_code.CodeList.Count));
			_selectbox_module.SetIsEnabledScoped(true);
		}

		#endregion

		#region Events

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void InternalLayoutChildren(double x, double y, double width, double height)
		{
			// Reserves 30 units at the right of the title row so the 20-unit hide button fits in
			// the top-right corner.
			_title.Layout(new Rectangle(x, y, width - 30F, 20F));
			_button_hide.Layout(new Rectangle(x + width - 20F, y, 20F, 20F));
			y += 20F;
			y += 10F;
			// Splits the remaining height evenly. Example: with y = 0 and height 600, y is 30
			// after the title, half is 285, the selects sit at 325, the buttons at 363, and the
			// output starts at 401 with height 199.
			var half = 0.5F * (height - y);
			_textarea_code.Layout(new Rectangle(x, y, width, half));
			y += half;
			y += 10F;
			// The three columns start at 0%, 34% and 67% of the width, and each is 33% wide minus
			// a 10-unit gap.
			_selectbox_module.Layout(new Rectangle(x + (width * 0F), y, (width * 0.33F) - 10F, 28F));
			_selectbox_server.Layout(new Rectangle(x + (width * 0.34F), y, (width * 0.33F) - 10F, 28F));
			_selectbox_logverbosity.Layout(new Rectangle(x + (width * 0.67F), y, (width * 0.33F) - 10F, 28F));
			y += 28F;
			y += 10F;
			// The up and down buttons split the first column, at roughly 16% and 17% of the width.
			_button_up.Layout(new Rectangle(x + (width * 0F), y, (width * 0.16F) - 10F, 28F));
			_button_down.Layout(new Rectangle(x + (width * 0.17F), y, (width * 0.17F) - 10F, 28F));
			_button_save.Layout(new Rectangle(x + (width * 0.34F), y, (width * 0.33F) - 10F, 28F));
			_button_execute.Layout(new Rectangle(x + (width * 0.67F), y, (width * 0.33F) - 10F, 28F));
			y += 28F;
			y += 10F;
			_textarea_output.Layout(new Rectangle(x, y, width, height - y));
		}

		#endregion
	}
}
