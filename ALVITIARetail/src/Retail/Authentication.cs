using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Crypto;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Sign-in against the users stored on the device, and the checks the start of the app makes:
    /// whether a language was chosen and whether the device user is known.
    /// </summary>
    public static class Authentication
    {
        public static bool UserHasLanguage(Wrapper wrapper)
        {
            return !string.IsNullOrEmpty((string)wrapper.Settings().Get(StandardSettings.Language));
        }

        /// <summary>
        /// The device user is set up: not empty, with a guid and a name.
        /// </summary>
        public static bool UserHasCompleteProfile(Wrapper wrapper)
        {
            var user = wrapper.AuthenticationDetails.DeviceUser;
            return user != null && !user.is_empty && !string.IsNullOrEmpty(user.user_guid) && !string.IsNullOrEmpty(user.user_name_default);
        }

        public static Task<AuthenticationResponse> AuthenticateThreadedAsync(Wrapper wrapper, AuthenticationRequest request)
        {
            return Task.Run(() => Authenticate(wrapper, request));
        }

        /// <summary>
        /// Finds the user by any of its names (blocked users are refused) and checks the password
        /// against the user's bcrypt hashes unless the request skips that. A user who passes
        /// becomes the current user; the response's User is null otherwise.
        /// </summary>
        public static AuthenticationResponse Authenticate(Wrapper wrapper, AuthenticationRequest request)
        {
            var user = wrapper.Get<StandardUserService>()
                .GetUsersByNames(new[] { request.UserName })
                .FirstOrDefault(u => !u.HasRole("blocked"));
            if (user == null)
            {
                Log.Information($"Authentication: no user named '{request.UserName}'.");
                return new AuthenticationResponse(null, null);
            }
            if (!request.SkipPasswordCheck)
            {
                var crypto = wrapper.Get<ICryptographyService>();
                var is_password_correct = user.ServerSpecificUsers
                    .SelectMany(su => su.user_pass_hashes)
                    .Any(hash => !string.IsNullOrEmpty(hash) && crypto.PasswordVerify_Bcrypt(request.Password ?? string.Empty, hash));
                if (!is_password_correct)
                {
                    Log.Information($"Authentication: wrong password for '{request.UserName}'.");
                    return new AuthenticationResponse(null, null);
                }
            }
            // a user signed in without a password check has no password to send (not the previous user's)
            wrapper.AuthenticationDetails.CurrentPassword = request.SkipPasswordCheck ? null : request.Password;
            wrapper.AuthenticationDetails.CurrentUser = user;
            return new AuthenticationResponse(user, null);
        }
    }
}
