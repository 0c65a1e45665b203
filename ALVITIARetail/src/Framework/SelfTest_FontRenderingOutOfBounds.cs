/*
 * Registers the font-rendering bounds self-test, which expects success. Its page must render much
 * more text than fits into a small bitmap without throwing. _createPage passes the test's Name as
 * the page title, together with callbacks that forward the page's result and log lines to
 * SendResult and AppendLog.
 */
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_FontRenderingOutOfBounds : SelfTestDefinition
	{
		public SelfTest_FontRenderingOutOfBounds(ALVITIA.Forms.IWindowContext window_context) : base(window_context)
		{
		}

		#region Interface

		public override string Name
		{
			get { return "Font Rendering: Create a bitmap that is too small, and try to render a lot of text into it."; }
		}

		public override string Description
		{
			get { return "Render a lot of text into a bitmap that is too small for all of it. It should not crash and not produce IndexOutOfBoundsException (or any other exception), but simply don't render the additional text anywhere."; }
		}

		public override bool ExpectedOutcome
		{
			get { return true; }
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
			get { return 20; }
		}

		protected override BasePageControl _createPage()
		{
			return new SelfTest_FontRenderingOutOfBoundsPage(this._window_context, this.Name, result => SendResult(result), l => AppendLog(l));
		}

		#endregion
	}
}
