/*
 * Contract for a native drawing surface: save to a path or draw over an existing file, each
 * returning a bool, or clear it.
 */
using XView = Xamarin.Forms.View;
using ALVITIA.Framework;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace ALVITIA.Framework {
	public interface INativeView_PaintControl {
		bool Save(string fullpath);
		bool DrawOverFile(string fullpath);
		void Clear();
	}
}
