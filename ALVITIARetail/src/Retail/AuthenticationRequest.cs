namespace ALVITIA.Framework
{
    /// <summary>
    /// A sign-in on this device: user name and password. A request without password check (a
    /// link that carries its own token) signs in by the name alone.
    /// </summary>
    public sealed class AuthenticationRequest
    {
        public string UserName { get; }
        public string Password { get; }
        public bool SkipPasswordCheck { get; }

        public AuthenticationRequest(string user_name, string password, bool skip_password_check)
        {
            UserName = user_name;
            Password = password;
            SkipPasswordCheck = skip_password_check;
        }
    }
}
