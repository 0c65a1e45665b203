namespace ALVITIA.Framework
{
	using System.Threading.Tasks;
	using ALVITIA.Forms;

	public partial class PhotoReviewDialog
	{
		/// <summary>
		/// Confirms the photo: closes the review and hands the photo, its rotation and the typed
		/// comment to PhotoTakenCommand (read before closing, as CameraDialog does).
		/// </summary>
		private async Task _handlePhotoOkAsync()
		{
			var photo_taken_command = PhotoTakenCommand;
			var args = new PhotoTakenEventArgs(_photo_taken_args.Bytes, _photo_taken_args.RotationDegrees, _textedit_comment.Text);
			CloseDialog();
			if (photo_taken_command != null)
				await photo_taken_command.ExecuteAsync(args);
		}
	}
}
