using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Service for the user rows of each server.
    /// </summary>
    public sealed class UserService : AbstractService<UserModel>
    {
        /// <summary>
        /// The user's name for display: SHORT gives first and last name, LONG adds the user name
        /// in brackets, ALWAYS_FULL_NAME the full name even where a short form would do. Without a
        /// first or last name the user name stands alone; without a user the fallback.
        /// </summary>
        public string FormatUser(UserModel user, string fallback, UserFormatType type)
        {
            if (user == null)
            {
                return fallback;
            }
            var full_name = string.Concat(user.user_first, " ", user.user_last).Trim();
            if (string.IsNullOrEmpty(full_name))
            {
                return string.IsNullOrEmpty(user.user_name) ? fallback : user.user_name;
            }
            return (type == UserFormatType.LONG && !string.IsNullOrEmpty(user.user_name))
                ? $"{full_name} ({user.user_name})"
                : full_name;
        }
    }
}
