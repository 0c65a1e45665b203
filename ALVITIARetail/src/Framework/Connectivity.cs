using ALVITIA.Network.Http;

namespace ALVITIA.Framework
{
    /// <summary>
    /// What a connectivity check found: reachable and signed in (Ok), or why not.
    /// </summary>
    public struct Connectivity
    {
        public bool Ok;
        public NetworkStatus NetworkStatus;
        public bool CaptivePortal;
        public bool NotSecure;
        public bool NotAuthenticated;
        public bool NotAuthenticatedMissingUser;
        public bool NotAuthenticatedWrongPassword;
        public bool PasswordExpired;
        public System.Exception Exception;
        public string Message;

        public override string ToString()
        {
            return $"[Connectivity: Ok={Ok}, NetworkStatus={NetworkStatus}, NotAuthenticated={NotAuthenticated}, PasswordExpired={PasswordExpired}, Message={Message}]";
        }
    }
}
