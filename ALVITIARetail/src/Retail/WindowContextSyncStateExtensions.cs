using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Refreshes sync panels (queued rows, files and shop assets) from one queue count.
	/// </summary>
	public static class WindowContextSyncStateExtensions
	{
		/// <summary>
		/// Counts the upload queue off the main thread, then shows the count in every given panel
		/// (null panels are skipped) on the main thread.
		/// </summary>
		public static async Task UpdateAsync(this IWindowContext window_context, params SyncStateControlBase[] controls)
		{
			var wrapper = window_context.Wrapper;
			var queue_state = await Task.Run(() => wrapper.Get<QueueStateService>().ReportState(window_context));
			await MainThread.Of(wrapper).InvokeOnMainThreadAsync(() =>
			{
				foreach (var control in controls)
				{
					control?.Update(queue_state);
				}
			});
		}
	}
}
