namespace ALVITIA.Framework
{
    /// <summary>
    /// The outcome of a sign-in as handed to an IAuthenticationResultHandler: the signed-in user
    /// and the servers' answers.
    /// </summary>
    public sealed class AuthenticationResponse
    {
        public IUser User { get; }

        public IReadOnlyOnlineAuthResponse OnlineResponse { get; }

        public AuthenticationResponse(IUser user, IReadOnlyOnlineAuthResponse online_response)
        {
            User = user;
            OnlineResponse = online_response;
        }
    }
}
