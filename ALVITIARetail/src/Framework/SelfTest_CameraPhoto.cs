/*
 * Registers a self-test that takes a camera photo automatically and expects it to succeed, with a
 * 25-second timeout. _createPage builds the page and hands it callbacks that forward its result to
 * SendResult and its log lines to AppendLog.
 */
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	class SelfTest_CameraPhoto : SelfTestDefinition
	{
		public SelfTest_CameraPhoto(ALVITIA.Forms.IWindowContext window_context) : base(window_context)
		{
		}

		#region Interface

		public override string Name
		{
			get { return "Camera Photo"; }
		}

		public override string Description
		{
			get { return "Make a photo with the camera view."; }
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
			get { return 25; }
		}

		protected override BasePageControl _createPage()
		{
			return new SelfTest_CameraPhotoPage(this._window_context, result => SendResult(result), l => AppendLog(l));
		}

		#endregion
	}
}
