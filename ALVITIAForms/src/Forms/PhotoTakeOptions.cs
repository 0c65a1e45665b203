/*
 * Value struct of capture settings. By default every flag is false, the override is null and the
 * quality is zero.
 */
namespace ALVITIA.Forms
{
	public struct PhotoTakeOptions
	{
		public bool EnableTextEditComment { get; set; }

		public bool AutoTakePicture { get; set; }

		public bool? OverrideReviewDialogDisabled { get; set; }

		public int CompressionQuality { get; set; }
	}
}
