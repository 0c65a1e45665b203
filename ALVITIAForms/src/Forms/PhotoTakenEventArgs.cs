/*
 * Immutable event data for a captured photo: the raw bytes, the rotation in degrees and an
 * optional comment. The shorter constructors leave the rotation at zero and the comment null.
 */
using System;

namespace ALVITIA.Forms
{
	public sealed class PhotoTakenEventArgs : EventArgs
	{
		public readonly byte[] Bytes;
		public readonly int RotationDegrees;
		public readonly string Comment;

		public PhotoTakenEventArgs(byte[] bytes)
		{
			this.Bytes = bytes;
		}

		public PhotoTakenEventArgs(byte[] bytes, int rotation_degrees)
		{
			this.Bytes = bytes;
			this.RotationDegrees = rotation_degrees;
		}

		public PhotoTakenEventArgs(byte[] bytes, int rotation_degrees, string comment)
		{
			this.Bytes = bytes;
			this.RotationDegrees = rotation_degrees;
			this.Comment = comment;
		}
	}
}
