/*
 * Resolves files by relative path under a "resources" folder. Without a server the folder is in
 * the external app directory; with one it is in the internal app directory, below a subfolder
 * named by the server id. LocalizedExternalResource builds one such resource per language through
 * a caller function. It returns the first full path that exists on disk, trying the wrapper's
 * language before "EN", and returns null when none exists.
 */
using ALVITIA.Standard;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// For loading files from "resources/" in internal app directory or external app directory.
	/// Use LocalizedExternalResource to have a localized fallback path.
	/// </summary>
	public sealed class ExternalResource : ImageResource
	{
		public readonly string ResourcePath;

		private ExternalResource(params string[] resource_path_parts)
		{
			// Null or empty parts are dropped and the rest joined with '/'. For example, "img", ""
			// and "a.png" give "img/a.png".
			ResourcePath = resource_path_parts.Where(s => !string.IsNullOrEmpty(s)).Join("/");
		}

		public string GetFullPath(Wrapper wrapper)
		{
			return Path.Combine(GetDirectoryExternalResources(wrapper), ResourcePath);
		}

		public string GetFullPath(Wrapper wrapper, Server server)
		{
			return Path.Combine(GetDirectoryInternalResources(wrapper, server), ResourcePath);
		}

		public static string GetDirectoryExternalResources(Wrapper wrapper)
		{
			return Path.Combine(wrapper.Get<ALVITIA.Standard.IStoragePathService>().GetExternalAppDirectory(), "resources");
		}

		public static string GetDirectoryInternalResources(Wrapper wrapper, Server server)
		{
			// For example, a server with id 42 gives <internal dir>/resources/42.
			return Path.Combine(wrapper.Get<ALVITIA.Standard.IStoragePathService>().GetInternalAppDirectory(), "resources", server.ServerId.ToString());
		}
    
		public static ExternalResource FromRelativePath(params string[] resource_path_parts) => new ExternalResource(resource_path_parts);

		public override ImageSource ToImageSource(Wrapper wrapper)
		{
			// Always uses the external directory, never a per-server folder.
			return ImageSource.FromFile(GetFullPath(wrapper));
		}

		public override string GetIdentifier() => ResourcePath;
	}

	public sealed class LocalizedExternalResource
	{
		private static long _id_max;
		private readonly long _id;
		private readonly System.Func<string, ExternalResource> _func;

		private LocalizedExternalResource(System.Func<string, ExternalResource> func)
		{
			// The increment is atomic across threads, so each instance gets a distinct id,
			// starting at 1.
			_id = System.Threading.Interlocked.Increment(ref _id_max);
			_func = func;
		}

		public long Id => _id;

		public static LocalizedExternalResource Create(System.Func<string, ExternalResource> func)
		{
			return new LocalizedExternalResource(func);
		}

		public string GetFullPath(Wrapper wrapper)
		{
			// The wrapper's language comes first and "EN" is the fallback. When the wrapper's
			// language is already "EN", it is tried twice.
			var languages = new[]
			{
				wrapper.GetLanguage(),
				"EN"
			};
      
			foreach(var language in languages)
			{
				try
				{
					var resource = _func(language);
					if(resource == null)
						continue;
	
					var path = resource.GetFullPath(wrapper);
					if(path == null)
						continue;
	
					Log.Debug($"file exists? '{path}' => {File.Exists(path)}");
	
					if(File.Exists(path))
						return path;
				}
				catch(System.Exception ex)
				{
					// An exception from the function or the path lookup only skips that language;
					// the next one is still tried.
					Log.Warning(ex);
				}
			}

			return null;
		}
	}
}
