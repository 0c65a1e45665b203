using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AView = Android.Views.View;
using XView = Xamarin.Forms.View;
using AFile = Java.IO.File;
using ALVITIA.Framework;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Android.Graphics.Drawables;

namespace ALVITIA.Framework {
	/// <summary>
	/// Both Save and DrawOverFile take a full file path and report success as a bool.
	/// </summary>
	public interface INativeView_PaintControl {
		bool Save(string fullpath);
		bool DrawOverFile(string fullpath);
		void Clear();
	}
}
