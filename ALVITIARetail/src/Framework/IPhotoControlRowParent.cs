/*
 * Gives photo rows their row size, image width and image aspect.
 */
using Xamarin.Forms;

namespace ALVITIA.Framework {
	public interface IPhotoControlRowParent {
		int GetRowWidth();

		int GetRowHeight();

		float GetImageWidth();

		Aspect GetImageAspect();
	}
}
