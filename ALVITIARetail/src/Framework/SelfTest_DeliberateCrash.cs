/*
 * Registers a self-test whose page ends the app on purpose. ExpectedOutcome is false because the
 * run never delivers a success result, and the timeout is a short 10 seconds. Unlike the other
 * definitions, _createPage passes the page no result or log callbacks.
 */
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_DeliberateCrash : SelfTestDefinition
	{
		public SelfTest_DeliberateCrash(ALVITIA.Forms.IWindowContext window_context) : base(window_context)
		{
		}

		#region Interface

		public override string Name
		{
			get { return "Deliberate Crash"; }
		}

		public override string Description
		{
			get { return "Let the app crash. This test should fail, so we can verify that crashing is registered properly."; }
		}

		public override bool ExpectedOutcome
		{
			get { return false; }
		}

		public override bool IsEnabled
		{
			get { return true; }
		}

		public override bool IsTopLevel
		{
			get { return true; }
		}

		public override bool IsExecutableByItself
		{
			get { return true; }
		}

		public override int TimoutSeconds
		{
			get { return 10; }
		}

		protected override BasePageControl _createPage()
		{
			return new SelfTest_DeliberateCrashPage(this._window_context, true);
		}

		#endregion
	}
}
