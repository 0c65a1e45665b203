using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A user's name for display, made by <see cref="UserService.FormatUser"/> from the first
    /// server's user row that is there; the fallback when there is no user.
    /// </summary>
    public static class UserFormatExtensions
    {
        public static string Format(this User user, Wrapper wrapper, string fallback = "", UserFormatType type = UserFormatType.SHORT)
        {
            if (user == null || user.is_empty)
            {
                return fallback;
            }
            var service = wrapper.Get<UserService>();
            foreach (var server_user in user.ServerSpecificUsers)
            {
                var row = service.GetById(server_user.server_id, server_user.user_id);
                if (row != null)
                {
                    return service.FormatUser(row, fallback, type);
                }
            }
            return string.IsNullOrEmpty(user.user_name_default) ? fallback : user.user_name_default;
        }
    }
}
