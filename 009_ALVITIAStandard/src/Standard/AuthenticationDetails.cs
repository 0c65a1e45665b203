namespace ALVITIA.Standard
{
    /// <summary>
    /// Who is logged in on a wrapper: the current user and the device's user, with their passwords.
    /// Nobody (<see cref="User.Empty"/>) until a login sets them.
    /// </summary>
    public sealed class AuthenticationDetails
    {
        private IUser _current_user;

        public AuthenticationDetails(global::Wrapper wrapper)
        {
            _current_user = User.Empty(wrapper);
            DeviceUser = _current_user;
        }

        public IUser CurrentUser
        {
            get => _current_user;
            set
            {
                _current_user = value;
                AuthenticationToken = value == null || value.is_empty ? AuthenticationToken.NONE : AuthenticationToken.USER;
            }
        }

        public IUser DeviceUser { get; set; }
        public string CurrentPassword { get; set; } = string.Empty;
        public string DevicePassword { get; set; } = string.Empty;
        public AuthenticationToken AuthenticationToken { get; set; } = AuthenticationToken.NONE;
    }
}
