/*
 * Ends the app as soon as the page appears: it first requests a platform restart and then exits.
 * It reports no result of its own.
 */
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_DeliberateCrashPage : BasePageControl
	{
		public SelfTest_DeliberateCrashPage(ALVITIA.Forms.IWindowContext window_context, bool dummy) : base(window_context, "Deliberate Crash Page")
		{
			this.IsDeserializable = false;

			this.Appeared.Add(999, () =>
			{
				this._causeCrash();
			});
		}

		private void _causeCrash()
		{
			global::Platform.Restart();
			global::Platform.Exit();
		}
	}
}
