// Stand-in for the browser of a web host: there is no browser here. Each script the library
// queues is written to a text writer (standard output in the example) instead of being run, and
// WaitEvaluate, which asks for a script's result, answers JSON null (no result) at once.
using System;
using System.IO;
using ALVITIA.Standard;
using ALVITIA.Web.Services;

namespace ALVITIA.Examples
{
    public sealed class ConsoleBrowser : BaseService, IJavascriptService
    {
        private readonly TextWriter _output;

        public ConsoleBrowser(TextWriter output)
        {
            _output = output;
        }

        public string EncryptionPassphrase => string.Empty;

        /// <summary>
        /// An empty script (a render of an element not yet on the page) would do nothing in a
        /// browser, so it is not written.
        /// </summary>
        public void QueueEvaluate(string script)
        {
            if (!string.IsNullOrWhiteSpace(script))
                _output.WriteLine(script);
        }

        public string WaitEvaluate(string script, TimeSpan timeout)
        {
            QueueEvaluate(script);
            return "null";
        }
    }
}
