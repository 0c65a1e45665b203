using System;

namespace ALVITIA.Forms
{
	public sealed class PhotoSavedEventArgs : EventArgs
	{
		public readonly string FullPath;
		public readonly string Comment;

		/// <summary>
		/// Comment stays null when this constructor is used.
		/// </summary>
		public PhotoSavedEventArgs(string full_path)
		{
			this.FullPath = full_path;
		}

		public PhotoSavedEventArgs(string full_path, string comment)
		{
			this.FullPath = full_path;
			this.Comment = comment;
		}
	}
}
