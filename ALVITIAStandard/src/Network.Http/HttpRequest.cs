namespace ALVITIA.Network.Http
{
    /// <summary>
    /// A POST to a URL with form parameters, sent by the wrapper's
    /// <see cref="StandardHttpService"/>.
    /// </summary>
    public sealed class HttpRequest
    {
        private readonly List<KeyValuePair<string, string>> _params = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _query = new List<KeyValuePair<string, string>>();

        private HttpRequest(global::Wrapper wrapper, string url)
        {
            Wrapper = wrapper;
            Url = url;
        }

        public static HttpRequest Create(global::Wrapper wrapper, string url) => new HttpRequest(wrapper, url);

        public global::Wrapper Wrapper { get; }
        public string Url { get; }

        /// <summary>
        /// The whole request may take this long; 0: no limit.
        /// </summary>
        public int TotalTimeoutMilliseconds { get; set; } = 60000;

        /// <summary>
        /// Connecting may take this long; 0: the service's default.
        /// </summary>
        public int ConnectTimeoutMilliseconds { get; set; }

        /// <summary>
        /// The transfer is given up when, for <c>speed_time_seconds</c>, fewer than
        /// <c>speed_bps</c> bytes a second arrive; (0, 0): no limit.
        /// </summary>
        public (int speed_bps, int speed_time_seconds) LowSpeedLimit { get; set; }

        public IReadOnlyList<KeyValuePair<string, string>> Params => _params;

        /// <summary>
        /// A form parameter of the POST body.
        /// </summary>
        public void AddParam(string name, string value) => _params.Add(new KeyValuePair<string, string>(name, value ?? string.Empty));

        /// <summary>
        /// Adds the "a=1&amp;b=2" pairs to the URL's query.
        /// </summary>
        public void AddParamQueryString(string query_string)
        {
            foreach (var pair in (query_string ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var name = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
                var value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
                _query.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        /// <summary>
        /// The URL with the query parameters.
        /// </summary>
        public string FullUrl
        {
            get
            {
                if (_query.Count == 0)
                    return Url;
                var query = string.Join("&", _query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
                return Url + (Url.Contains('?') ? "&" : "?") + query;
            }
        }

        /// <summary>
        /// Sends the request and reads the whole answer.
        /// </summary>
        public HttpResponse Post() => Wrapper.Get<StandardHttpService>().Send(this, read_body: true);

        /// <summary>
        /// Sends the request and returns once the answer starts, to read it as it arrives
        /// (<see cref="HttpResponse.ReadAsPipe"/>).
        /// </summary>
        public HttpResponse PostNonBlocking() => Wrapper.Get<StandardHttpService>().Send(this, read_body: false);

        public override string ToString() => $"POST {Url} ({_params.Count} parameters)";
    }
}
