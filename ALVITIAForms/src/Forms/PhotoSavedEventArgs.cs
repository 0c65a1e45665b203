/*
 * Immutable event data for a saved photo: its full path and an optional comment, which is null
 * when the one-argument constructor is used.
 */
using System;

namespace ALVITIA.Forms
{
	public sealed class PhotoSavedEventArgs : EventArgs
	{
		public readonly string FullPath;
		public readonly string Comment;

		public PhotoSavedEventArgs(string fullpath)
		{
			this.FullPath = fullpath;
		}

		public PhotoSavedEventArgs(string fullpath, string comment)
		{
			this.FullPath = fullpath;
			this.Comment = comment;
		}
	}
}
