using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Service for user_visibility: which users a user may see and contact.
    /// </summary>
    public sealed class UserVisibilityService : AbstractService<UserVisibilityModel>
    {
        /// <summary>
        /// The visibility rules seen from the current user.
        /// </summary>
        public UserVisibilityRules GetCurrentVisibilityRules()
        {
            return new UserVisibilityRules(_wrapper, _wrapper.AuthenticationDetails.CurrentUser);
        }
    }
}
