/*
 * Registers a self-test that runs the BMP encoder once on random pixel data and expects it to
 * pass. The definition only supplies metadata and builds the page. _createPage wires SendResult
 * and AppendLog in as callbacks, so the page reports its outcome and log lines back through this
 * definition.
 */
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_BmpEncoder : SelfTestDefinition
	{
		public SelfTest_BmpEncoder(ALVITIA.Forms.IWindowContext window_context) : base(window_context)
		{
		}

		#region Interface

		public override string Name
		{
			get { return "BMP Encoder"; }
		}

		public override string Description
		{
			get { return "Test the bmp encoder with a random 100x100 image buffer."; }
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
			return new SelfTest_BmpEncoderPage(this._window_context, result => SendResult(result), l => AppendLog(l));
		}

		#endregion
	}
}
