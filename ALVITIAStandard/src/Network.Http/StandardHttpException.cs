namespace ALVITIA.Network.Http
{
    /// <summary>
    /// A request that failed, with how (<see cref="NetworkStatus"/>) and the HTTP status code if
    /// the server answered.
    /// </summary>
    public sealed class StandardHttpException : Exception
    {
        public StandardHttpException(NetworkStatus network_status, string message, int status_code = 0, Exception inner = null)
            : base(message, inner)
        {
            NetworkStatus = network_status;
            StatusCode = status_code;
        }

        public NetworkStatus NetworkStatus { get; }
        public int StatusCode { get; }

        public override string ToString() => $"{NetworkStatus}{(StatusCode != 0 ? $" (HTTP {StatusCode})" : "")}: {base.ToString()}";
    }
}
