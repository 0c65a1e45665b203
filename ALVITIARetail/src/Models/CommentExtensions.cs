/*
 * Adds two display helpers to IComment. One resolves the comment's author through
 * StandardUserService, with a translated fallback label; the other puts that author on the first
 * line and the local date on the second.
 */
using ALVITIA.Framework;
using ALVITIA.Framework.Localization.Extensions;
using ALVITIA.Standard;
namespace ALVITIA.Models
{
	public static class CommentExtensions
	{
		public static string GetUserFormatted(this IComment comment)
		{
			if (comment == null) {
				return string.Empty;
			}
			var wrapper = comment.Wrapper;
			// Looks up the author by the comment's user_guid in the wrapper's StandardUserService.
			var user = wrapper.Get<StandardUserService>().GetUserByGuid(comment.user_guid);
			return user.Format(wrapper, "#unknown user".Translate());
		}

		public static string GetHeaderCellText(this IComment comment)
		{
			if (comment == null) {
				return string.Empty;
			}

			// Builds two lines: the author text, a newline, then the date formatted in local time.
			// A translated fallback is passed in for a missing date.
			return comment.GetUserFormatted() + "\n" + comment.date.FormatLocal("#unknown date".Translate());
		}

	}
}
