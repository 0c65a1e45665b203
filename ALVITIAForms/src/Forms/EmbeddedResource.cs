/*
 * Names a resource inside an assembly and copies its bytes to a file under the external app
 * directory's "resources" folder. Before copying, the storage file service checks whether the file
 * already exists. The manifest stream is read and written only when the file is absent. The path
 * is returned in every case, even when the resource is missing or writing throws; those problems
 * are only logged.
 */
using ALVITIA.Assets;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ALVITIA.Forms
{
	public sealed class EmbeddedResource
	{
		public readonly Assembly Assembly;
		public readonly string ResourceName;

		private EmbeddedResource(Assembly assembly, params string[] resource_name)
		{
			Assembly = assembly;
			// Null or empty parts are dropped before joining with dots. For example, "Assets", ""
			// and "logo.png" become "Assets.logo.png", the dotted form of manifest resource names.
			ResourceName = resource_name.Where(s => !string.IsNullOrEmpty(s)).Join(".");
		}


		public string GetFilePath(Wrapper wrapper)
		{
			return _saveToFile(wrapper, Assembly, ResourceName);
		}



		// Tag: ResourceFile
		private string _saveToFile(Wrapper wrapper, Assembly assembly, string resolving_name)
		{
			// The resource name is used directly as the file name, for example <external
			// dir>/resources/Assets.logo.png.
			var path = Path.Combine(_getDirectoryCachedResources(wrapper), resolving_name);

			try
			{
				// An existing file is never overwritten, so a resource that changes under the same
				// name keeps its earlier copy.
				if(!wrapper.Get<ALVITIA.Standard.IStorageFileService>().Exists(path))
				{
					Log.Debug("Save embedded resource to file " + path);

					// Get the embedded resource
					using(var input = assembly.GetManifestResourceStream(resolving_name))
					{
						if(input != null)
						{
							using(var ms = new MemoryStream())
							{
								input.CopyTo(ms);

								var buffer = ms.ToArray();

								wrapper.Get<ALVITIA.Standard.IStorageFileService>().WriteAllBytes(path, buffer);
							}
						} else
						{
							// All manifest names are listed so the expected name can be compared
							// with the real ones.
							Log.Error("Embedded resource not found: " + resolving_name + " (valid names are: " + assembly.GetManifestResourceNames().Join("\n") + ")");
						}
					}
				}
			}
			catch(Exception ex)
			{
				Log.Error(string.Format("Error while saving resource to file {0}: {1}", path, ex));
			}

			return path;
		}

		// Tag: ResourceFile
		private string _getDirectoryCachedResources(Wrapper wrapper)
		{
			return Path.Combine(wrapper.Get<ALVITIA.Standard.IStoragePathService>().GetExternalAppDirectory(), "resources");
		}

		public static EmbeddedResource FromResource(Assembly assembly, params string[] resource_name) => new EmbeddedResource(assembly, resource_name);
		public static EmbeddedResource FromPackagedAsset(PackagedAsset asset) => new EmbeddedResource(asset.Assembly, asset.ResourceName);
	}
}
