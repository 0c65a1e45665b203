/*
 * Shows a start page where the user types a numeric request id and submits it by pressing enter or
 * the button. Submitting looks up the request record and its delivery-note PDF path under a shared
 * lock, then opens the signing page if the file exists locally. If the lookup fails, a full sync
 * runs first and the lookup is repeated, with a specific reason sent through the mail log and
 * shown to the user. Pages are cached per window context id. A background loop started by the
 * constructor keeps syncing about every seven minutes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Runtime.CompilerServices;

namespace ALVITIA.Retail {
	public sealed class SmtStartPage : BasePageControl {
		//===============================================================
		//=== STATIC
		//===============================================================

		static AtomicCache<long, SmtStartPage> _instances = AtomicCache.Create<long, SmtStartPage>();

		/// <summary>
		/// The factory lambda runs only when no page is cached for this window context id, so
		/// repeated calls for the same window return the same page and do not start a second
		/// background loop.
		/// </summary>
		public static SmtStartPage GetInstance(IWindowContext window_context)
		{
			return _instances.Get(window_context.Wrapper, window_context.GetId(), (id) => {
				return new SmtStartPage(window_context);
			});
		}

		//===============================================================
		//=== LAYOUT
		//===============================================================

		readonly GridTable layout;

		//===============================================================
		readonly TextEditControl entry_;

		readonly TextButton button_send;


		/// <summary>
		/// Used only to generate progress tokens in _syncAsync.
		/// </summary>
		readonly Random _random = new Random();
		/// <summary>
		/// Serializes the record and path lookups in HandleSendAsync and _tryFindSmtRequestAsync;
		/// the syncs themselves run outside this lock.
		/// </summary>
		readonly Lock _lockSync = new Lock();

		public SmtStartPage(IWindowContext window_context)
			: base(window_context, "SMT")
		{
			HasMenuIcon = false;
			HasTimeIcon = false;

			// Star sizing gives the middle column 5/7 of the width, so a 700 px page gets
			// 100/500/100. Rows three to five size to their content, and rows one, two and six
			// split the remaining height 1:2:6.
			layout = new GridTable(window_context) {
				ColumnWidth="*,5*,*",
				RowHeight="*,2*,auto,auto,auto,6*"
			};



			Content = layout;

			//===============================================================
			// first row

			{
				GridRow row = new GridRow(window_context);

				GridCell cell = new GridCell(window_context);
				cell.ColumnSpan = 3;
				cell.Content = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					Children = {
						new CachedImageControl(window_context){
							Resource = AssetsSyvonex.IMAGE_QUAVILOR,
							Aspect = Aspect.AspectFit,
							HorizontalOptions = LayoutOptions.StartAndExpand,
							WidthRequest=200,
							HeightRequest=80
						},
					}
				};

				row.Add(cell);

				layout.Add(row);
			}


			// second row
			{
				GridRow row = new GridRow(window_context);
				// Empty TextControl cells act as spacers so the star-sized rows and side columns
				// take up space without showing anything.
				row.Add(new GridCell(window_context) { ColumnSpan = 3, Content = new TextControl(window_context) });
				layout.Add(row);
			}

			// third row
			{
				GridRow row = new GridRow(window_context);
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) {
					FontSize = 18,
					Text="Request-ID:"
				}});
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });
				layout.Add(row);
			}

			// fourth row
			{
				GridRow row = new GridRow(window_context);
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });

				entry_ = new TextEditControl(window_context) {
					FontSize = 60,
					HeightRequest=120,
					Text="",
					Keyboard = Keyboard.Numeric
				};

				// The effect is resolved by its registered name and centers the typed digits.
				entry_.Effects.Add(Xamarin.Forms.Effect.Resolve("ALVITIA.Effect_TextAlignmentCenter"));

				// Pressing enter and clicking the button both start the same handler without
				// awaiting it. HandleSendAsync catches its own exceptions, so nothing escapes from
				// the ignored task.
				entry_.CompletedCommand = new Command(() => Tasks.Forget(HandleSendAsync()));
				// Revalidating on every change keeps the button's enabled state in step with the
				// current text.
				entry_.TextChangedCommand = new Command<TextChangedEventArgs>((e) => {
					_validate();
				});

				row.Add(new GridCell(window_context) { Content = entry_ });
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });
				layout.Add(row);
			}

			{
				// fifth row
				GridRow row = new GridRow(window_context);
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });
				button_send = new TextButton(window_context) {
					Text = "Weiter"
				};

				button_send.ClickedCommand = new Command(() => Tasks.Forget(HandleSendAsync()));

				row.Add(new GridCell(window_context) { Content = button_send });
				row.Add(new GridCell(window_context) { Content = new TextControl(window_context) });
				layout.Add(row);
			}

			// sixth row
			{
				GridRow row = new GridRow(window_context);
				row.Add(new GridCell(window_context) { ColumnSpan = 3, Content = new TextControl(window_context) });
				layout.Add(row);
			}

			// The entry starts empty, so this disables the button until a digit is typed.
			_validate();

			// The loop never exits, so it runs for the lifetime of the process and once for each
			// constructed page.
			Tasks.Forget(Task.Run(_loopBackgroundSync));
		}

		/// <summary>
		/// Turns on mobile-data file download and upload, then runs the complete sync followed by
		/// the file-download sync with the same logger. The finally block stops the progress
		/// indicator even if either run throws.
		/// </summary>
		async Task _syncAsync()
		{
			_wrapper.Settings().Set(FrameworkSettings.SyncMobiledataFileDownload, true);
			_wrapper.Settings().Set(FrameworkSettings.SyncMobiledataFileUpload, true);

			SyncService_DownloadFileByGuid.DEBUG = 2;

			SyncService svcSync = base.Wrapper.Get<SyncService>();
			// The target ignores every line it receives, so sync log output is discarded.
			SyncLoggerTarget a = new SyncLoggerTarget((l) => {
			});
			SyncLoggerCollection logger = new SyncLoggerCollection(_window_context, a);


			// The same random token is passed to both Start and Stop, which ties this run's
			// progress indicator to its own Stop call.
			WindowProgressToken token = (WindowProgressToken)_random.NextLong();
			try
			{
				_window_context.GetWindowProgressHandler().Start(token);

				await svcSync.GetCompleteProcess(logger).RunAsync(true);
				await svcSync.GetDownloadFileProcess(logger).RunAsync(true);
			}
			finally
			{
				_window_context.GetWindowProgressHandler().Stop(token);
			}
		}

		/// <summary>
		/// Exceptions from a sync are logged and the loop carries on. Each cycle waits 2 minutes,
		/// syncs, then waits 5 more, so syncs start at least 7 minutes apart.
		/// </summary>
		async Task _loopBackgroundSync()
		{
			while (true)
			{
				await Task.Delay(TimeSpan.FromMinutes(2)); // Delay before first sync

				try
				{
					await _syncAsync();
				}
				catch (Exception e)
				{
					Log.Fatal(e);
				}

				await Task.Delay(TimeSpan.FromMinutes(5)); // Delay after each sync
			}
		}

		async Task HandleSendAsync()
		{
			// Disables the entry while a request is handled. The catch-all below means the
			// re-enable at the end is reached after any handled failure.
			DeclarationScope.IsEnabled[entry_] = false;

			try {
				string text = entry_.Text ?? "";

				// Any text that does not yield an id above zero, for example "0", falls through to
				// the invalid-number message box.
				RowIdentifier smt_request_issue_id = (RowIdentifier)(long)text.ToIntegerUnsigned();
				if (smt_request_issue_id > RowIdentifier.Zero)
				{
					// Clearing the text fires TextChangedCommand, which disables the send button
					// again.
					entry_.Text = "";

					SmtRequestModel? smt_request;
					string? file_pdf_path;

					lock(_lockSync)
					{
						SmtRequestService serviceSmtRequest = base.Wrapper.Get<SmtRequestService>();
						FileService serviceFile = base.Wrapper.Get<FileService>();

						smt_request = serviceSmtRequest.GetById(ServerIdentifier.ServerRow, smt_request_issue_id);
						// A path is built only when the request has a non-empty delivery-note file
						// guid; otherwise it stays null.
						if (!string.IsNullOrEmpty(smt_request?.smt_request_delivery_note_file_guid))
						{
							file_pdf_path = _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>(smt_request.smt_request_delivery_note_file_guid);
						}
						else
						{
							file_pdf_path = null;
						}
					}

					Log.Information("search: {0}", smt_request_issue_id);
					Log.Information("  smt_request: {0}", smt_request?.ToJson() ?? "null");
					Log.Information("  file_pdf_path: {0}", file_pdf_path);

					// The fast path needs the record, a path and a file on disk. If any of these
					// is missing, the code falls back to a sync and a second lookup.
					if (smt_request != null && !string.IsNullOrEmpty(file_pdf_path) && File.Exists(file_pdf_path))
					{
						// If Create returns false, the user stays on this page and sees no
						// message.
						if (SmtSignScrollPage.Create(_window_context, smt_request, file_pdf_path, out SmtSignScrollPage? page))
						{
							await _window_context.GetNavigation().NavigateToAsync(page);
						}
					}
					else
					{
						try
						{
							await _tryFindSmtRequestAsync(smt_request_issue_id);
						}
						catch(Exception e)
						{
							// Failures in the sync-and-retry path go to the mail log, not to
							// Log.Fatal as in the outer catch.
							Log.Mail($"Fehler beim PDF suchen: {e}");
						}
					}
				}
				else
				{
					Dialogs.OpenMessageBox(_window_context, "Ungültige Request-Nummer: \"" + text + '"');
				}
			} catch(Exception e) {
				Log.Fatal("{0}", e);
			}

			DeclarationScope.IsEnabled[entry_] = true;
		}

		/// <summary>
		/// Syncs first so that newly uploaded records and files are present, then repeats the
		/// lookup. The checks run in order (record, guid, path, file exists). The mail log states
		/// which check failed, while the user sees one generic no-PDF message for the last three
		/// cases.
		/// </summary>
		async Task _tryFindSmtRequestAsync(RowIdentifier smt_request_issue_id)
		{
			await _syncAsync();

			SmtRequestModel? smt_request;
			string? file_pdf_path;

			lock (_lockSync)
			{
				SmtRequestService serviceSmtRequest = base.Wrapper.Get<SmtRequestService>();
				FileService serviceFile = base.Wrapper.Get<FileService>();

				smt_request = serviceSmtRequest.GetById(ServerIdentifier.ServerRow, smt_request_issue_id);
				if (!string.IsNullOrEmpty(smt_request?.smt_request_delivery_note_file_guid))
				{
					file_pdf_path = _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>(smt_request.smt_request_delivery_note_file_guid);
				}
				else
				{
					file_pdf_path = null;
				}
			}

			Log.Information($"search: {smt_request_issue_id}");
			Log.Information("  smt_request: " + (smt_request?.ToJson() ?? "null"));
			Log.Information("  file_pdf_path: " + file_pdf_path);

			if (smt_request == null)
			{
				Log.Mail($"Der Request \"{smt_request_issue_id}\" wurde nicht gefunden. (Grund: getById returned null)"); // i18n

				Dialogs.OpenMessageBox(_window_context, $"Der Request \"{smt_request_issue_id}\" wurde nicht gefunden."); // i18n
			}
			else if (string.IsNullOrEmpty(smt_request?.smt_request_delivery_note_file_guid))
			{
				Log.Mail($"Es gibt kein PDF für den Request \"{smt_request_issue_id}\" (Grund: smt_request_delivery_note_file_guid ist leer)"); // i18n

				Dialogs.OpenMessageBox(_window_context, $"Es gibt kein PDF für den Request \"{smt_request_issue_id}\"."); // i18n
			}
			else if(string.IsNullOrEmpty(file_pdf_path))
			{
				Log.Mail($"Es gibt kein PDF für den Request \"{smt_request_issue_id}\" (Grund: Dateípfad ist leer)"); // i18n

				Dialogs.OpenMessageBox(_window_context, $"Es gibt kein PDF für den Request \"{smt_request_issue_id}\"."); // i18n
			}
			else if (!File.Exists(file_pdf_path))
			{
				Log.Mail($"Es gibt kein PDF für den Request \"{smt_request_issue_id}\" (Grund: Datei existiert nicht)"); // i18n

				Dialogs.OpenMessageBox(_window_context, $"Es gibt kein PDF für den Request \"{smt_request_issue_id}\"."); // i18n
			}
			else
			{
				Log.Mail($"Das PDF wurde gefunden: \"{smt_request_issue_id}\"");  // i18n

				if (SmtSignScrollPage.Create(_window_context, smt_request, file_pdf_path, out SmtSignScrollPage? page))
				{
					await _window_context.GetNavigation().NavigateToAsync(page);
				}
			}
		}

		/// <summary>
		/// Enables the send button only when the entry holds non-whitespace text. A null Text
		/// counts as blank.
		/// </summary>
		void _validate()
		{
			DeclarationScope.IsEnabled[button_send] = string.IsNullOrWhiteSpace(entry_.Text) == false;
		}
	}
}
