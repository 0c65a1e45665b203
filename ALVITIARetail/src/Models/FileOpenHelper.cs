/*
 * Opens a stored file by its guid and shows it to the user. It resolves the source path and
 * settles on a MIME type and extension: from the given MIME type if that maps to an extension,
 * otherwise by inspecting the content, with JPEG as the final fallback. It copies the file into a
 * files-opened folder under the external app directory, named after the guid, and then shows it.
 * MP4 on Android, Markdown or text, and HTML open in in-app pages, and anything else goes to the
 * device's file handler. Exceptions are logged and shown in a message box rather than rethrown.
 */
using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.DeviceInformation;
using ALVITIA.Logging;
using ALVITIA.Framework;
using ALVITIA.Framework.Reporting;
using ALVITIA.Framework.UIAlgorithms;
using ALVITIA.Standard.Exceptions;
using Xamarin.Forms;
using System;
using System.IO;

namespace ALVITIA.Models {
	public static class FileOpenHelper {
		/// <summary>
		/// TFileModel selects whose storage path FilePathHelper resolves for the guid. The title is
		/// passed only to the in-app pages.
		/// </summary>
		public static void OpenFileExternal<TFileModel>(IWindowContext window_context, string file_guid, string title, string? file_mime = null) {
			try {	
				string fullpath_source = window_context.Wrapper.Get<FilePathHelper>().FullPath_Guid<TFileModel>(file_guid);
				
				Log.Information($"Open file: {fullpath_source}");
				
				// A missing source skips all type detection and copying and reports the problem to
				// the user instead.
				if (File.Exists(fullpath_source)) {
					// determine the file extension
					string file_extension;
					var file_extension_from_mime = FileTypes.DetermineFileExtension(file_mime);
					// A MIME type that is null, unknown or maps to an empty extension falls
					// through to content inspection, which also replaces file_mime.
					if (file_extension_from_mime != null && !string.IsNullOrEmpty(file_extension_from_mime)) {
						file_extension = file_extension_from_mime;
						Log.Information($"Determined file extension by predefined mime type: mime = {file_mime}, extension = {file_extension}");
					}
					else {
						(file_mime, file_extension) = FileTypes.DetermineFileType(fullpath_source);
						Log.Information($"Determined mime type and file extension by checking file content: mime = {file_mime}, extension = {file_extension}");
					}
					
					// Both branches end here, so the JPEG fallback applies whenever no MIME type
					// was given and content inspection returned none.
					if (string.IsNullOrEmpty(file_mime)) {
						// something is wrong with determining the file extension
						file_mime = "image/jpeg";
						file_extension = "jpg";
					}
					
					Log.Information($"Final mime type and file extension: mime = {file_mime}, extension = {file_extension}");
									
					// Directory.CreateDirectory does nothing when the folder already exists, so
					// repeated opens are fine.
					string folder = Path.Combine(window_context.Wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "files-opened");
					Directory.CreateDirectory(folder);
					// The destination name depends only on the guid and the extension, so opening
					// the same file again targets the same copy, for example "<guid>.pdf".
					var fullpath_destination = Path.Combine(folder, $"{file_guid}.{file_extension}");
					if (!window_context.Wrapper.Get<IStorageFileService>().TryCopy(fullpath_source, fullpath_destination)) {
						Log.Fatal($"File copy failed: file open helper: {fullpath_source} => {fullpath_destination}");
					}
					
					// The Android check means an mp4 on any other platform falls through to the
					// device's file handler.
					if (file_extension.IsAny(new[] { "mp4" }) && Platform.Is(OperatingSystem.Android)) {
						Log.Information($"Open file as video: mime = {file_mime}, extension = {file_extension}, fullpath = {fullpath_destination}");
						window_context.GetNavigation().NavigateTo(() => new VideoPage(window_context, title, fullpath_destination));
					}
					else if (file_extension.IsAny(new[] { "md", "txt" })) {
						Log.Information($"Open file as markdown: mime = {file_mime}, extension = {file_extension}, fullpath = {fullpath_destination}");
						window_context.GetNavigation().NavigateTo(() => new MarkdownPage(window_context, title, fullpath_destination));
					}
					else if (file_extension.IsAny(new[] { "html" })) {
						Log.Information($"Open file as html: mime = {file_mime}, extension = {file_extension}, fullpath = {fullpath_destination}");
						window_context.GetNavigation().NavigateTo(() => new HtmlPage(window_context, title, fullpath_destination));
					}
					else {
						Log.Information($"Open file with platform handler: mime = {file_mime}, extension = {file_extension}, fullpath = {fullpath_destination}");
						// The final MIME type, after any fallback, is what the platform handler
						// receives.
						window_context.Wrapper.Get<IDeviceService>().OpenFile(fullpath_destination, file_mime);
					}
				}
				else {
					Log.Error($"File does not exist: {file_guid} ({fullpath_source})");
					Dialogs.OpenMessageBox(window_context, "#file does not exist");
				}
			}
			catch (Exception exception) {
				Log.Fatal($"File could not be opened: {exception}");
				Dialogs.OpenMessageBox(window_context, "#file could not be opened");
			}
		}
	}
}
