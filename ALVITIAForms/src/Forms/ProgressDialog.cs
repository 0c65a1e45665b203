using System;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Logging;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Keeps every handle whose dialog was opened through the service, so CloseAll can reach them.
	/// </summary>
	public static class ProgressDialog
    {
		/// <summary>
		/// starts a progress dialog opens the spinner dialog
		/// </summary>
		public static ProgressHandle StartSpinner(IWindowContext window_context, string title, string message, DialogGravity gravity)
		{
			// The handle exists before the try. If setup fails, the partly wired handle is cleaned
			// up and a fresh unregistered one is returned, so callers always get a usable handle.
			var handle = new ProgressHandle();
			try {
				handle.Title = title.Translate();
				handle.Message = message.Translate();
				handle.Gravity = gravity;
				var service = window_context.Wrapper.Get<IProgressDialogService>();
				// Without a service the handle is returned unregistered and without callbacks, so
				// Close only sets IsClosed.
				if(service != null) {
					service.OpenSpinner(window_context, handle);
					// Registered only after the service opened the dialog without throwing.
					_handles = _handles.Add(handle);
				}
			} catch(Exception ex) {
				handle.Cleanup();
				Log.Error(ex);
				handle = new ProgressHandle();
			}
			return handle;
		}

		/// <summary>
		/// starts a progress dialog that has a text for the message and a progress bar for the numbers
		/// </summary>
		public static ProgressHandle StartHorizontal(IWindowContext window_context, string title, string message, DialogGravity gravity)
        {
			// Same flow as StartSpinner, but opens the dialog that also shows progress numbers.
			var handle = new ProgressHandle();
            try {
				handle.Title = title.Translate();
				handle.Message = message.Translate();
				handle.Gravity = gravity;
				var service = window_context.Wrapper.Get<IProgressDialogService>();
				if(service != null) {
					service.OpenHorizontal(window_context, handle);
					_handles = _handles.Add(handle);
				}
			} catch(Exception ex) {
				handle.Cleanup();
				Log.Error(ex);
				handle = new ProgressHandle();
			}
			return handle;
		}

		/// <summary>
		/// Produces a non-visible progress dialog that yields a handle that can be used, but causes no visible progress dialog to appear.
		/// </summary>
		public static ProgressHandle StartDummy(IWindowContext window_context, string title="", string message="", DialogGravity gravity=DialogGravity.NONE)
		{
			// Same flow as the others. The service decides what, if anything, is shown.
			var handle = new ProgressHandle();
			try {
				handle.Title = title.Translate();
				handle.Message = message.Translate();
				handle.Gravity = gravity;
				var service = window_context.Wrapper.Get<IProgressDialogService>();
				if(service != null) {
					service.OpenDummy(window_context, handle);
					_handles = _handles.Add(handle);
				}
			} catch(Exception ex) {
				handle.Cleanup();
				Log.Error(ex);
				handle = new ProgressHandle();
			}
			return handle;
		}

		/// <summary>
		/// Closes all progressdialog currently being displayed,
		/// so all existing progess handles should be disposed and discarded.
		/// A progress dialog where the handle is closed (either via <see cref="ProgressHandle.Close()"/> or <see cref="ProgressHandle.Dispose"/>) will otherwise
		/// not close.
		/// </summary>
		public static void CloseAll()
        {
            // The list is cleared before the handles are closed. Close goes through Cleanup, which
            // removes from _handles, and the loop walks the old snapshot, so the list ends up
            // empty.
            var handles = _handles;
            _handles = ImmutableArray<ProgressHandle>.Empty;
            foreach(var handle in handles) {
                handle.Close();
            }
        }

        #region Static internals
        /// <summary>
        /// Not to be used. THis is for cleanup when progress handles are closed...
        /// </summary>
        internal static void _InternalRemove(int handle_id)
            => _handles = _handles.RemoveAll(h => h == null || h.HandleId == handle_id);

        /// <summary>
        /// Replaced on every change, never modified in place, so an array already read stays
        /// intact.
        /// </summary>
        private static ImmutableArray<ProgressHandle> _handles = ImmutableArray<ProgressHandle>.Empty;
        #endregion Static internals
    }
}
