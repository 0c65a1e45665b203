namespace ALVITIA.Standard
{
    /// <summary>
    /// Who is logged in on a wrapper: the current user and the device's user, with their passwords.
    /// Nobody (<see cref="User.Empty"/>) until a login sets them. The device user (its guid) and
    /// its password (encrypted) are kept in the settings for the next start.
    /// </summary>
    public sealed class AuthenticationDetails
    {
        private readonly global::Wrapper _wrapper;
        private IUser _current_user;
        private IUser _device_user;
        private string _device_password;

        public AuthenticationDetails(global::Wrapper wrapper)
        {
            _wrapper = wrapper;
            _current_user = User.Empty(wrapper);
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

        /// <summary>
        /// After a start, the device user of the last one, read from the synced user tables.
        /// </summary>
        public IUser DeviceUser
        {
            get
            {
                if (_device_user == null)
                    _device_user = _wrapper.Get<ALVITIA.Framework.StandardUserService>().GetUserByGuid(_wrapper.Settings().Get(StandardSettings.DeviceUserGuid));
                return _device_user ?? User.Empty(_wrapper);
            }
            set
            {
                _device_user = value;
                _wrapper.Settings().Set(StandardSettings.DeviceUserGuid, value.user_guid);
            }
        }

        public string CurrentPassword { get; set; } = string.Empty;

        public string DevicePassword
        {
            get
            {
                if (_device_password == null)
                {
                    string stored = _wrapper.Settings().Get(StandardSettings.DevicePassword);
                    if (!string.IsNullOrEmpty(stored))
                        _device_password = stored.Decrypt();
                }
                return _device_password ?? string.Empty;
            }
            set
            {
                _device_password = value;
                _wrapper.Settings().Set(StandardSettings.DevicePassword, value.Encrypt());
            }
        }

        public AuthenticationToken AuthenticationToken { get; set; } = AuthenticationToken.NONE;
    }
}
