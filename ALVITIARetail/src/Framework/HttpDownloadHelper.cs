using System.IO;
using ALVITIA.Network.Http;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Downloads a server's answer into a file, reporting the bytes written so far, and tries again
    /// (with a new request) when an attempt fails.
    /// </summary>
    public static class HttpDownloadHelper
    {
        public static void DownloadWithProgress(Wrapper wrapper, int attempts, ServerIdentifier server_id, string url, string target_path, Action<long> on_progress)
        {
            DownloadWithProgress(wrapper, attempts, () => ZendHelper.BuildRequest(wrapper, server_id, url), null, target_path, on_progress);
        }

        /// <param name="create_request">Builds the request of one attempt.</param>
        /// <param name="prepare_request">Called with each attempt's request before it is sent.</param>
        public static void DownloadWithProgress(Wrapper wrapper, int attempts, Func<HttpRequest> create_request, Action<HttpRequest> prepare_request, string target_path, Action<long> on_progress)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    var request = create_request();
                    prepare_request?.Invoke(request);
                    using (var response = request.PostNonBlocking())
                    using (var input = response.ReadAsStream())
                    using (var output = File.Create(target_path))
                    {
                        var buffer = new byte[81920];
                        long total = 0;
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            total += read;
                            on_progress?.Invoke(total);
                        }
                    }
                    return;
                }
                catch (Exception ex) when (attempt < attempts)
                {
                    Log.Warning($"Download to {target_path}: attempt {attempt} of {attempts} failed: {ex.Message}");
                }
            }
        }
    }
}
