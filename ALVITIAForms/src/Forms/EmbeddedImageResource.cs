/*
 * Presents an embedded assembly resource as an image. On first use it copies the resource to a
 * file through the wrapped EmbeddedResource and builds a file-based ImageSource from that path. It
 * keeps both, so later calls to ToImageSource or ToFilePath reuse them. The identifier and
 * ToString use the dot-joined resource name.
 */
using System.Reflection;
using Xamarin.Forms;
using ALVITIA.Assets;

namespace ALVITIA.Forms
{
	public sealed class EmbeddedImageResource : ImageResource
	{
		private readonly EmbeddedResource _embeddedResource;
    
		private ImageSource _imageSource;
		private string _fullPath;

    

		private EmbeddedImageResource(Assembly assembly, params string[] resource_name)
		{
			_embeddedResource = EmbeddedResource.FromResource(assembly, resource_name);
		}

    

		public override ImageSource ToImageSource(Wrapper wrapper)
		{
			// Path and source are filled together, so a call to either method fills the cache for
			// the other. The path is kept even if the copy failed, because GetFilePath still
			// returns it.
			if(_imageSource == null || _fullPath == null)
			{
				_fullPath = _embeddedResource.GetFilePath(wrapper);
				_imageSource = ImageSource.FromFile(_fullPath);
			}
      
			return _imageSource;
		}

		public string ToFilePath(Wrapper wrapper)
		{
			if(_imageSource == null || _fullPath == null)
			{
				_fullPath = _embeddedResource.GetFilePath(wrapper);
				_imageSource = ImageSource.FromFile(_fullPath);
			}

			return _fullPath;
		}

		/// <summary>
		/// This is the dot-joined manifest name, not the file path.
		/// </summary>
		public override string GetIdentifier() => _embeddedResource.ResourceName;

		public static EmbeddedImageResource FromResource(Assembly assembly, params string[] resource_name) => new EmbeddedImageResource(assembly, resource_name);
		public static EmbeddedImageResource FromPackagedAsset(PackagedAsset asset) => new EmbeddedImageResource(asset.Assembly, asset.ResourceName);

		public override string ToString() => $"[EmbeddedImageResource: {_embeddedResource.ResourceName}]";
	}
}
