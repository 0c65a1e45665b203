/*
 * Base for every image kind here. Each subclass supplies an identifier string and turns itself
 * into an ImageSource through the wrapper.
 */
using Xamarin.Forms;
using System;
using ALVITIA.Assets;

namespace ALVITIA.Forms
{
	public abstract class ImageResource
	{
		[Obsolete("Remove ToImageSource.")]
		public ImageResource ToImageSource() => this;
		public abstract string GetIdentifier();
		public abstract ImageSource ToImageSource(Wrapper wrapper);

		public override string ToString() => $"[{nameof(ImageResource)}: {GetIdentifier()}]";
	}
}
