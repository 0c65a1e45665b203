/*
 * Points an image at a fixed file path. The path serves as its identifier and as the source of a
 * file-based ImageSource, and the file's last write time can be compared with a timestamp.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class FileImageResource : ImageResource
	{
		private readonly string _fullPath;

    

		public FileImageResource(string fullPath)
		{
			_fullPath = fullPath;
		}

    

		public string GetFullPath() => _fullPath;

		public override string GetIdentifier() => _fullPath;

		public override ImageSource ToImageSource(Wrapper wrapper)
		{
			return ImageSource.FromFile(_fullPath);
		}

    

		/// <summary>
		/// Check if file change time is later than the given UnixTimestamp.
		/// </summary>
		public bool IsNewerThan(UnixTimestamp timestamp)
		{
			try
			{
				// The write time is read in UTC before conversion, so the comparison does not
				// depend on the local time zone.
				var file_time = UnixTimestamp.FromDateTime(File.GetLastWriteTimeUtc(_fullPath));
        
				return file_time > timestamp;
			}
			catch(Exception ex)
			{
				//does not exist or no permissions
				Log.Error($"error while checking if file is newer than {timestamp.FormatInternational(false)}: {_fullPath}: {ex}");
        
				// Any exception is treated as "not newer".
				return false;
			}
		}

    
		public override string ToString() => $"[{nameof(FileImageResource)}: {_fullPath}]";
	}
}
