using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public struct Progress
    {
        // steps done
        public int i;
        // steps total, if < 0 -> indeterminate
        public int n;
        public string message;

        public double percent {
            get {
                // With i=3 and n=12 this gives 0.25. Any n <= 0, including indeterminate, gives 1.
                // The value is not clamped, so i > n gives more than 1.
                return n > 0 ? (double)i / n : 1;
            }
        }
    }

	public class ProgressHandle: Element, IDisposable
	{
		private readonly int _handleId;
		private static int _handleIdMax = 1;

		internal ProgressHandle()
		{
			// Ids start at 1. Every new handle takes the next one, including Empty and the
			// fallback handles.
			_handleId = _handleIdMax++;
			AutomationId = StyleId = "ProgressHandle_" + _handleId;
		}

		public int HandleId {
			get {
				return _handleId;
			}
		}

		/// <summary>
		/// Returns a new handle on each call, each with its own id.
		/// </summary>
		public static ProgressHandle Empty { get { return new ProgressHandle(); } }

		public string Title { get; set; }

		public string Message { get; set; }

		public DialogGravity Gravity { get; set; } = DialogGravity.BOTTOM;

		public bool IsClosed { get; set; }

		/// <summary>
		/// Use this to close a progress handle. No need to dispose it later on, but the caller should discard the handle after calling this.
		/// </summary>
		public void Close()
		{
			IsClosed = true;
            // Cleanup also unregisters the handle, and it runs only when a close callback is
            // attached. Because Cleanup clears OnClose, a second Close does not call it again.
            if(OnClose != null) {
                OnClose();
                Cleanup();
            }
		}

        public void Progress(Progress progress)
        {
            OnProgress?.Invoke(progress);
        }

        public Action OnClose;
        public Action<Progress> OnProgress;

		internal void Cleanup()
		{
			OnClose = null;
			OnProgress = null;
			ProgressDialog._InternalRemove(_handleId);
		}

		public void Dispose()
		{
			Close();
		}
	}
}
