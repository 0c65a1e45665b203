/*
 * Moves uploaded JPEG files whose names match a configured list of entity ids from the handler's
 * uploaded directory back into its queued directory, once per distinct id list. The cleaned id
 * list is hashed into a sentinel file name in the uploaded directory. While that file exists the
 * work is skipped, and a changed list gives a new hash and a new run. A report of counts and ids
 * is logged, and any exception is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ALVITIA.Crypto;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public static class HotfixReuploadFromConfig
	{
		public static void Run(QueueBaseHandler handler)
		{
			try
			{
				// Empty entries are dropped, so a doubled or trailing comma adds no id; for
				// example "a,,b," gives ["a","b"].
				var temporary_entity_ids_for_reupload = handler.Wrapper.Settings().Get("hotfix.sync.reupload-files.temporary-entity-ids").Value.Split(',').Where(s => !string.IsNullOrEmpty(s)).ToArray();
				// Only the first 10 characters of the hash name the sentinel. Because the cleaned
				// ids are rejoined first, "a,,b" and "a,b" share one sentinel.
				var hashOfTemporaryIds = handler.Wrapper.Get<ICryptographyService>().SHA1(temporary_entity_ids_for_reupload.Join(",")).Substring(0, 10);
				var hotfixFileNameSentinel = Path.Combine(handler.GetDirectoryUploaded(), ".hotfix-reupload-files."+ hashOfTemporaryIds);

				Directory.CreateDirectory(handler.GetDirectoryQueued());
				Directory.CreateDirectory(handler.GetDirectoryUploaded());

				if (!File.Exists(hotfixFileNameSentinel)){
					var temporary_entity_ids_for_reupload_hashset = new HashSet<string>(temporary_entity_ids_for_reupload);
					var sb = new StringBuilder();

					// Scaled variants are excluded, and the ".jpg" ending is matched
					// case-sensitively.
					var allUploadedFileNames = Directory
						.GetFiles(handler.GetDirectoryUploaded())
						.Where(f => !f.Contains(".scaled.") && f.EndsWith(".jpg"))
						.ToArray();

					// A file matches when its name without extension equals an id, for example
					// "42.jpg" for id "42".
					var fileNamesThatMustBeReuploaded = allUploadedFileNames
						.Where(f => temporary_entity_ids_for_reupload_hashset.Contains(Path.GetFileNameWithoutExtension(f)))
						.ToArray();

					sb.Append($"There are {temporary_entity_ids_for_reupload.Length} ids configured for re-upload.\n");
					sb.Append($"There are {allUploadedFileNames.Length} files in the {Path.GetFileName(handler.GetDirectoryUploaded())} directory locally.\n");
					sb.Append("\n");
					sb.Append("\n");
					sb.Append($"Files that need to be re-uploaded: count = {fileNamesThatMustBeReuploaded.Length}, ids = {fileNamesThatMustBeReuploaded.Select(f => Path.GetFileNameWithoutExtension(f)).Join(", ")}\n");
					sb.Append("\n");
					sb.Append("\n");
					foreach(var f in fileNamesThatMustBeReuploaded)
					{
						var fileName = Path.Combine(handler.GetDirectoryQueued(), Path.GetFileName(f));
						sb.Append($"Re-upload file hotfix: {Path.GetFileName(f)}\n");
						// A failed move is logged as fatal, but the loop continues and the
						// sentinel is still written.
						if (!handler.Wrapper.Get<IStorageFileService>().TryMove(f, fileName))
						{
							sb.Append($"Re-upload file hotfix failed: {f} => {fileName}\n");
							Log.Fatal($"Re-upload file hotfix failed: {f} => {fileName}");
						}
					}
					sb.Append("\n");
					sb.Append("\n");
					sb.Append("\n");
					sb.Append($"Files that exists locally and are already uploaded: count = {allUploadedFileNames.Length}, ids = {allUploadedFileNames.Select(f => Path.GetFileNameWithoutExtension(f)).Join(", ")}\n");
					sb.Append($"Files that are configured for re-upload: count = {temporary_entity_ids_for_reupload.Length}, ids = {temporary_entity_ids_for_reupload.Join(", ")}\n");
					sb.Append("\n");
					Log.Important($"Hotfix re-upload: {fileNamesThatMustBeReuploaded.Length} file queued for re-upload: \n \n{sb}");
					// Written last, so an exception before this point leaves no sentinel and the
					// hotfix runs again next time.
					File.WriteAllText(hotfixFileNameSentinel, $"{1}");
				}
			}
			catch (Exception ex)
			{
				Log.Important($"Hotfix re-upload failed: {ex}");
			}
		}
	}
}
