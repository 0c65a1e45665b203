/*
 * Drives page changes and dialogs on one RootPageControl and keeps a history of pages that were
 * left, oldest first. Each synchronous method fires off, without awaiting, the same private task
 * that its Async twin returns. Navigation and dialog changes send lifecycle events in a fixed
 * order around the root page's own updates. Most history changes are followed by
 * SendHistoryChanged so the root page sees the current list. Exceptions inside navigation and
 * dialog handling are logged as fatal and not rethrown.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Skia;
using ALVITIA.Standard;
using ALVITIA.Tests;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Service to navigate from and to pages.
	/// </summary>
	public sealed class RootPageNavigation : IRootPageNavigation
	{
		/// <summary>
		/// Returns the wrapper given to the constructor; no member of this class reads it.
		/// </summary>
		public Wrapper Wrapper
		{
			get
			{
				return _wrapper;
			}
		}

		public RootPageNavigation(Wrapper wrapper, RootPageControl root_page)
		{
			_wrapper = wrapper;
			_root_page = root_page;
		}

		public void NavigateBack()
		{
			Tasks.Forget(_navigateBackAsync());
		}

		public Task NavigateBackAsync()
		{
			return _navigateBackAsync();
		}

		/// <summary>
		/// Goes back to the most recent history entry. If the history is empty and the current page
		/// is not isolated, it exits the platform instead.
		/// </summary>
		private async Task _navigateBackAsync()
		{
			BasePageControl last_history_page = _history.LastOrDefault();

			if (last_history_page != null)
			{
				// The entry is removed before navigating. The flags stop the page being left from
				// being pushed back into history, so back navigation does not grow the list.
				_history.Remove(last_history_page);
				_root_page.SendHistoryChanged(_history.ImmutableArray);

				BasePageControl current_page = _root_page.GetDetailPage().GetCurrentPage();
				Log.Information("Navigate back to page: " + last_history_page.GetType().FullName + " from page: " + current_page?.GetType().FullName);
				Log.TestMessage("Navigate back to page: " + last_history_page.GetType().FullName + " from page: " + current_page?.GetType().FullName);

				await _navigateAsync(last_history_page, NavigationFlags.DoNotSaveInHistory | NavigationFlags.PageIsFromHistory);
			}
			else if (!_root_page.GetDetailPage().GetCurrentPage().IsIsolatedPage)
			{
				Platform.Exit();
			}
		}

		public void NavigateTo(Func<BasePageControl> page_func, NavigationFlags flags = default(NavigationFlags))
		{
			// The factory runs synchronously in the caller before navigation starts, so an
			// exception it throws reaches the caller rather than the fatal-log handler.
			Tasks.Forget(_navigateAsync(page_func(), flags));
		}

		public void NavigateTo(BasePageControl page, NavigationFlags flags = default(NavigationFlags))
		{
			Tasks.Forget(_navigateAsync(page, flags));
		}

		public Task<BasePageControl> NavigateToAsync(Func<BasePageControl> page_func, NavigationFlags flags = default(NavigationFlags))
		{
			return _navigateAsync(page_func(), flags);
		}

		public Task<BasePageControl> NavigateToAsync(BasePageControl page, NavigationFlags flags = default(NavigationFlags))
		{
			return _navigateAsync(page, flags);
		}

		/// <summary>
		/// Sends, in order, disappearing to the old page, then saves or purges history, removes the
		/// new page from history, initializes it, assigns it, sends disappeared to the old page,
		/// sends appearing and reappearing to the new one, closes the menu, redraws, then sends
		/// appeared and reappeared. It returns null for a null page, the old page when it stays,
		/// and otherwise new_page, even after an error.
		/// </summary>
		private async Task<BasePageControl> _navigateAsync(BasePageControl new_page, NavigationFlags flags)
		{
			try
			{
				if (new_page == null)
				{
					BasePageControl.StopNavigationProgress(_root_page);

					return null;
				}

				// A disposed page is returned unchanged and nothing is shown.
				if (new_page.IsDisposed)
				{
					Log.Warning("Unable to navigate to a disposed page: " + new_page + " \n \n" + Environment.StackTrace);

					return new_page;
				}

				// Captured before any event is sent, so it reflects only appearances before this
				// navigation.
				bool is_reappearing = ((IPageNavigationController) new_page).TimesAppeared > 0;

				if (TestRecorder.IsEnabled)
				{
					TestRecorder.LogPageNavigation(new_page);
				}

				BasePageControl old_page = _root_page.GetDetailPage().GetCurrentPage();

				if (old_page != null)
				{
					if (old_page == new_page)
					{
						Log.Information("Stay on the same page: " + new_page);
						Log.TestMessage("Stay on the same page: " + new_page);
						BasePageControl.StopNavigationProgress(_root_page);

						return old_page;
					}

					// With StayOnSameType, a page of the same runtime type keeps the old instance,
					// and the new instance is neither shown nor disposed.
					if ((flags & NavigationFlags.StayOnSameType) == NavigationFlags.StayOnSameType && old_page.GetType() == new_page.GetType())
					{
						Log.Information("Stay on the same type of page: " + new_page);
						Log.TestMessage("Stay on the same type of page: " + new_page);
						BasePageControl.StopNavigationProgress(_root_page);

						return old_page;
					}

					Log.RemoveLater("navigation service: old page disappearing");
					await ((IPageNavigationController) old_page).SendDisappearingAsync();

					Log.RemoveLater("navigation service: save in hist");
					using (DK_Benchmark.Block("OLD:SaveInHistory"))
					{
						// The old page is saved only if the caller did not pass DoNotSaveInHistory
						// and the page itself agrees.
						if ((flags & NavigationFlags.DoNotSaveInHistory) != NavigationFlags.DoNotSaveInHistory && old_page.ShouldSaveInHistory())
						{
							_history.Add(old_page);
							_root_page.SendHistoryChanged(_history.ImmutableArray);

							// Keeps at most 10 entries. For example, with 11 entries after the
							// add, the oldest one is removed and disposed, leaving 10. The warning
							// reports the length after each removal.
							while (_history.Length > 10)
							{
								BasePageControl page_for_disposal = _history.First();
								_history.Remove(page_for_disposal);
								_root_page.SendHistoryChanged(_history.ImmutableArray);
								await page_for_disposal.DisposePageAsync();

								Log.Warning("The navigation history is getting big (" + _history.Length + " pages). Remove the first ones.");
								Log.TestWarning("The navigation history is getting big (" + _history.Length + " pages). Remove the first ones.");
							}
						}
					}
				}

				// Loops over a snapshot, so removing entries inside the loop is allowed. It
				// disposes every entry except the target page, including the old page just saved.
				// One change notification is sent after the loop.
				if ((flags & NavigationFlags.PurgeHistory) == NavigationFlags.PurgeHistory)
				{
					Log.Debug("purge navigation history.");

					foreach (BasePageControl page_for_disposal in _history.ImmutableArray)
					{
						if (page_for_disposal != new_page)
						{
							await page_for_disposal.DisposePageAsync();
						}
						_history.Remove(page_for_disposal);
					}

					_root_page.SendHistoryChanged(_history.ImmutableArray);
				}

				Log.RemoveLater("navigation service: delete from hist");
				using (DK_Benchmark.Block("NEW:DeleteFromHistory"))
				{
					// A page taken from history, for example when going back, must not stay listed
					// while it is current.
					if (_history.Contains(new_page))
					{
						_history.Remove(new_page);
						_root_page.SendHistoryChanged(_history.ImmutableArray);
					}
				}

				Log.RemoveLater("navigation service: send new initialization");
				await ((IPageNavigationController) new_page).SendInitializationAsync();

				Log.RemoveLater("navigation service: assign new page");
				using (DK_Benchmark.Block("NEW:Assign"))
				{
					try
					{
						// An assignment failure is shown to the user in a message box, and the
						// lifecycle events below still run.
						await _root_page.SetPageAsync(new_page);
					}
					catch (Exception ex)
					{
						Log.Error("In rootPage.Assign (" + new_page.GetType() + "): " + ex + " " + Environment.StackTrace);
						Dialogs.OpenMessageBox(_root_page, ex);
					}
				}

				Log.RemoveLater("navigation service: send old disappeared");
				if (old_page != null)
				{
					await ((IPageNavigationController) old_page).SendDisappearedAsync();
				}

				Log.RemoveLater("navigation service: send new appearing");
				await ((IPageNavigationController) new_page).SendAppearingAsync();
				if (is_reappearing)
				{
					await ((IPageNavigationController) new_page).SendReappearingAsync();
				}

				_root_page.CloseMenu();
				_root_page.SkiaRendererInvalidate();

				// On every platform except iOS, waits 100 ms before the appeared events.
				if (!Platform.Is(OperatingSystem.iOS))
				{
					await Task.Delay(100);
				}

				await ((IPageNavigationController) new_page).SendAppearedAsync();
				if (is_reappearing)
				{
					await ((IPageNavigationController) new_page).SendReappearedAsync();
				}

				BasePageControl.StopNavigationProgress(_root_page);
			}
			catch (Exception ex)
			{
				// Navigation progress is not stopped on this path, and new_page is still returned.
				Log.Fatal(this + ": Error while navigating to page " + new_page + ": " + ex);
			}

			return new_page;
		}

		public bool HasDialog(Predicate<DialogControl> predicate)
		{
			return _root_page.HasDialog(predicate);
		}

		public void OpenDialog(Func<DialogControl> dialog_func)
		{
			Tasks.Forget(_openDialogAsync(dialog_func()));
		}

		public void OpenDialog(DialogControl dialog)
		{
			Tasks.Forget(_openDialogAsync(dialog));
		}

		public Task OpenDialogAsync(Func<DialogControl> dialog_func)
		{
			return _openDialogAsync(dialog_func());
		}

		public Task OpenDialogAsync(DialogControl dialog)
		{
			return _openDialogAsync(dialog);
		}

		/// <summary>
		/// Rejects null, disposed or already open dialogs with a warning. Otherwise it sends
		/// initialization and appearing, adds the dialog to the root page, marks it open, waits 100
		/// ms, sends appeared, and redraws again.
		/// </summary>
		private async Task _openDialogAsync(DialogControl dialog)
		{
			try
			{
				if (dialog == null)
				{
					Log.Warning("Unable to open dialog because dialog is null: " + dialog);

					return;
				}

				if (dialog.IsDisposed)
				{
					Log.Warning("Unable to open dialog a disposed dialog: " + dialog + " \n \n" + Environment.StackTrace);

					return;
				}

				// Read before the appearing events, for the same reason as in navigation.
				bool is_reappearing = ((IPageNavigationController) dialog).TimesAppeared > 0;

				if (((IDialogControlController) dialog).GetDialogOpen())
				{
					Log.Warning("Unable to open dialog because dialog is already open: " + dialog);

					return;
				}

				_root_page.CloseMenu();
				await ((IPageNavigationController) dialog).SendInitializationAsync();
				await ((IPageNavigationController) dialog).SendAppearingAsync();
				if (is_reappearing)
				{
					await ((IPageNavigationController) dialog).SendReappearingAsync();
				}
				_root_page.AddDialog(dialog);
				_root_page.SkiaRendererInvalidate();
				((IDialogControlController) dialog).SetDialogOpen(true);

				await Task.Delay(100);

				await ((IPageNavigationController) dialog).SendAppearedAsync();
				if (is_reappearing)
				{
					await ((IPageNavigationController) dialog).SendReappearedAsync();
				}

				_root_page.SkiaRendererInvalidate();
			}
			catch (Exception ex)
			{
				Log.Fatal(this + ": Error while opening dialog " + dialog + ": " + ex);
			}
		}

		public void CloseDialog(DialogControl dialog)
		{
			Tasks.Forget(_closeDialog(dialog));
		}

		public Task CloseDialogAsync(DialogControl dialog)
		{
			return _closeDialog(dialog);
		}

		/// <summary>
		/// Rejects null, disposed, closed or non-closable dialogs. It sends disappearing, clears
		/// the open flag, removes and redraws, waits 100 ms, sends disappeared, and finally
		/// disposes the dialog. Opening it again is then refused as disposed.
		/// </summary>
		private async Task _closeDialog(DialogControl dialog)
		{
			try
			{
				Log.RemoveLater("dialog: closing: " + Environment.StackTrace);

				if (dialog == null)
				{
					Log.Warning("Unable to close dialog because dialog is null: " + dialog);

					return;
				}

				if (dialog.IsDisposed)
				{
					Log.Warning("Unable to close dialog a disposed dialog: " + dialog + " \n \n" + Environment.StackTrace);

					return;
				}

				if (!((IDialogControlController) dialog).GetDialogOpen())
				{
					Log.Warning("Unable to close dialog because dialog is not open: " + dialog);

					return;
				}

				if (!dialog.IsDialogClosable())
				{
					Log.Warning("Unable to close dialog because dialog is not closable: " + dialog);

					return;
				}

				Log.RemoveLater("dialog: SendDisappearing");

				await ((IPageNavigationController) dialog).SendDisappearingAsync();

				Log.RemoveLater("dialog: RemoveDialog");

				((IDialogControlController) dialog).SetDialogOpen(false);
				_root_page.RemoveDialog(dialog);
				_root_page.SkiaRendererInvalidate();
				await Task.Delay(100);

				Log.RemoveLater("dialog: SendDisappeared");

				await ((IPageNavigationController) dialog).SendDisappearedAsync();
				_root_page.SkiaRendererInvalidate();

				Log.RemoveLater("dialog: DisposePage");

				await dialog.DisposePageAsync();
			}
			catch (Exception ex)
			{
				Log.Fatal(this + ": Error while closing dialog " + dialog + ": " + ex);
			}
		}

		/// <summary>
		/// Returns the current snapshot; later history changes do not alter an array already
		/// returned.
		/// </summary>
		public ImmutableArray<BasePageControl> GetHistory()
		{
			return _history.ImmutableArray;
		}

		/// <summary>
		/// Disposes and removes each entry but sends no SendHistoryChanged.
		/// </summary>
		public async Task ClearHistoryAsync()
		{
			foreach (BasePageControl page_for_disposal in _history.ImmutableArray)
			{
				await page_for_disposal.DisposePageAsync();
				_history.Remove(page_for_disposal);
			}
		}

		/// <summary>
		/// Appends without awaiting anything. The 10-entry cap is only applied the next time
		/// navigation saves a page.
		/// </summary>
		public async Task AddToHistoryAsync(BasePageControl page)
		{
			_history.Add(page);
			_root_page.SendHistoryChanged(_history.ImmutableArray);
		}

		public async Task DeleteFromHistoryAsync<T>()
		{
			// Iterates over a copy so that removing entries is allowed. Each match is disposed,
			// removed, and announced separately.
			foreach (BasePageControl p in _history.ToArray())
			{
				if (p is T)
				{
					await p.DisposePageAsync();
					_history.Remove(p);
					_root_page.SendHistoryChanged(_history.ImmutableArray);
				}
			}
		}

		public async Task DeleteFromHistoryAsync(Type page_type)
		{
			foreach (BasePageControl p in _history.ToArray())
			{
				// IsAssignableFrom also matches subclasses of page_type.
				if (p != null && page_type.IsAssignableFrom(p.GetType()))
				{
					await p.DisposePageAsync();
					_history.Remove(p);
					_root_page.SendHistoryChanged(_history.ImmutableArray);
				}
			}
		}

		public async Task DeleteFromHistoryAsync(Func<BasePageControl, bool> predicate)
		{
			foreach (BasePageControl p in _history.ToArray())
			{
				if (p != null && predicate(p))
				{
					await p.DisposePageAsync();
					_history.Remove(p);
					_root_page.SendHistoryChanged(_history.ImmutableArray);
				}
			}
		}

		private readonly Wrapper _wrapper;
		private readonly RootPageControl _root_page;
		/// <summary>
		/// Ordered oldest first; the last element is what back navigation returns to.
		/// </summary>
		private AtomicArray<BasePageControl> _history = new AtomicArray<BasePageControl>();
	}
}
