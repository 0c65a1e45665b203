/*
 * Implements IRootPageNavigation with members that do nothing: tasks complete at once, history is
 * empty, no dialog is ever reported, and the async navigate calls hand back the page they were
 * given.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Root page navigation used if the root page itself is null.
	/// </summary>
	public sealed class NullRootPageNavigation : IRootPageNavigation
	{
		Task IRootPageNavigation.ClearHistoryAsync()
		{
			return Task.CompletedTask;
		}

		Task IRootPageNavigation.DeleteFromHistoryAsync<T>()
		{
			return Task.CompletedTask;
		}

		Task IRootPageNavigation.DeleteFromHistoryAsync(Type page_type)
		{
			return Task.CompletedTask;
		}

		Task IRootPageNavigation.DeleteFromHistoryAsync(Func<BasePageControl, bool> predicate)
		{
			return Task.CompletedTask;
		}

		ImmutableArray<BasePageControl> IRootPageNavigation.GetHistory()
		{
			// No pages are ever recorded, so callers always see an empty history.
			return ImmutableArray<BasePageControl>.Empty;
		}

		bool IRootPageNavigation.HasDialog(Predicate<DialogControl> predicate)
		{
			return false;
		}

		void IRootPageNavigation.NavigateBack()
		{
		}

		Task IRootPageNavigation.NavigateBackAsync()
		{
			return Task.CompletedTask;
		}

		void IRootPageNavigation.NavigateTo(Func<BasePageControl> page_func, NavigationFlags flags)
		{
		}

		void IRootPageNavigation.NavigateTo(BasePageControl page, NavigationFlags flags)
		{
		}

		Task<BasePageControl> IRootPageNavigation.NavigateToAsync(Func<BasePageControl> page_func, NavigationFlags flags)
		{
			// The factory is still invoked, so the page gets built, and it is returned even though
			// nothing is shown.
			return Task.FromResult(page_func());
		}

		Task<BasePageControl> IRootPageNavigation.NavigateToAsync(BasePageControl page, NavigationFlags flags)
		{
			return Task.FromResult(page);
		}

		void IRootPageNavigation.OpenDialog(Func<DialogControl> dialog_func)
		{
		}

		void IRootPageNavigation.OpenDialog(DialogControl dialog)
		{
		}

		Task IRootPageNavigation.OpenDialogAsync(Func<DialogControl> dialog_func)
		{
			return Task.CompletedTask;
		}

		Task IRootPageNavigation.OpenDialogAsync(DialogControl dialog)
		{
			return Task.CompletedTask;
		}

		void IRootPageNavigation.CloseDialog(DialogControl dialog)
		{
		}

		Task IRootPageNavigation.CloseDialogAsync(DialogControl dialog)
		{
			return Task.CompletedTask;
		}
	}
}
