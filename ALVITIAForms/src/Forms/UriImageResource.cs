/*
 * Wraps a URI as an image. The URI's string form is the identifier, and the image source loads
 * from that URI.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class UriImageResource : ImageResource
	{
		private readonly Uri _uri;

    

		public UriImageResource(Uri uri)
		{
			_uri = uri;
		}

    

		public Uri GetUri() => _uri;

		public override string GetIdentifier() => _uri.ToString();

		public override ImageSource ToImageSource(Wrapper wrapper)
		{
			return ImageSource.FromUri(_uri);
		}
    
		public override string ToString() => $"[{nameof(UriImageResource)}: {_uri}]";
	}
}
