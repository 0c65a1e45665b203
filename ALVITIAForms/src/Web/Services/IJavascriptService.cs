using System;

namespace ALVITIA.Web.Services
{
	/// <summary>
	/// The browser side of a web host: runs scripts on the page that shows the app.
	/// </summary>
	public interface IJavascriptService : IService
	{
		/// <summary>
		/// Key the browser decrypts file paths with (files are served under encrypted names).
		/// </summary>
		string EncryptionPassphrase { get; }

		/// <summary>
		/// Runs the script later, in order, without waiting for it.
		/// </summary>
		void QueueEvaluate(string script);

		/// <summary>
		/// Runs the script and waits for its result (as JSON text).
		/// </summary>
		string WaitEvaluate(string script, TimeSpan timeout);
	}
}
