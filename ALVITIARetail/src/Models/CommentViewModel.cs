/*
 * Declares an empty view model with only a parameterless constructor.
 */
namespace ALVITIA.Models
{

	public sealed class CommentViewModel
	{
		public CommentViewModel()
		{
		}
	}
}
