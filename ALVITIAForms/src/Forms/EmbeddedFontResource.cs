/*
 * Wraps an embedded assembly resource that holds a font. It keeps the last segment of the resource
 * name as a file name. On the first request for a path it has the wrapped resource copy itself to
 * a file and returns that path, reusing it after that.
 */
using ALVITIA.Assets;
using System.Linq;
using System.Reflection;

namespace ALVITIA.Forms
{
	public sealed class EmbeddedFontResource
	{
		private readonly EmbeddedResource _embeddedResource;
		private readonly string _fileName;
    
		private string _fullPath;

		public string FileName => _fileName;

		private EmbeddedFontResource(Assembly assembly, params string[] resource_name)
		{
			// Parts are joined with '/' only to find the last segment. For example, "fonts" and
			// "sub/a.ttf" give "fonts/sub/a.ttf", so FileName is "a.ttf".
			_fileName = resource_name.Join("/").Split('/', System.StringSplitOptions.None).Last();
			_embeddedResource = EmbeddedResource.FromResource(assembly, resource_name);
		}

		public string ToFilePath(Wrapper wrapper)
		{
			if(_fullPath == null)
			{
				// Cached once per instance even when the copy failed, because GetFilePath returns
				// the path in every case.
				_fullPath = _embeddedResource.GetFilePath(wrapper);
			}

			return _fullPath;
		}

		public static EmbeddedFontResource FromResource(Assembly assembly, params string[] resource_name) => new EmbeddedFontResource(assembly, resource_name);
		public static EmbeddedFontResource FromPackagedAsset(PackagedAsset asset) => new EmbeddedFontResource(asset.Assembly, asset.ResourceName);
	}
}
