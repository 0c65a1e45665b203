/*
 * Base class for one step of a sync run. Subclasses implement a single attempt in _runAsync, and
 * RunAsync wraps it in a retry loop: each attempt gets its own diagnostics node, the step's logger
 * is reset and finished around it, and thrown exceptions become retryable errors. Only
 * ErrorButRetryPossible leads to another attempt, after a growing pause, and the last attempt's
 * result is returned tagged with the server. _failOnConnectivityErrorAsync lets steps stop early
 * with a retryable result when the network is unusable.
 */
using System;

using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Network.Http;

namespace ALVITIA.Framework
{
	public abstract class SyncStep
	{
		protected readonly SyncLoggerCollection _logger;
		protected readonly Server _server;

		public abstract ImmutableArray<(string, SyncLoggerCollection)> GetLoggers();

		protected abstract Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt);

		/// <summary>
		/// The window context and the wrapper are both reached through the logger collection passed
		/// to the constructor.
		/// </summary>
		protected IWindowContext _window_context => _logger.GetWindowContext();

		protected Wrapper _wrapper => _window_context.Wrapper;

		protected SyncStep(SyncLoggerCollection logger, Server server = null)
		{
			_logger = logger;
			_server = server;
		}

		/// <summary>
		/// This is the last underscore-separated part of the type name: SyncStep_ClearCache gives
		/// ClearCache, and a name without an underscore is used whole.
		/// </summary>
		public string Title => GetType().Name.Split('_').LastOrDefault();

		public Server Server => _server;

		public virtual int GetMaxTries()
		{
			return 3;
		}

		public async Task<SyncStepResult> RunAsync(SyncProcessCancellation cancellation, SyncStepDiagnostics diag_step)
		{
			var result = default(SyncStepResult);
			var max_attempts = GetMaxTries();

			for(int i = 0; i < max_attempts; i++)
			{
				SyncStepAttemptDiagnostics diag_step_attempt;
				diag_step.AddChild(out diag_step_attempt);

				diag_step_attempt.Title = string.Format("Attempt #{0}", i + 1);

				using(diag_step_attempt.TrackNetTime())
				{
					// Each attempt starts from a reset logger, and Finish runs in finally, so even
					// a throwing attempt closes its logging.
					_logger.Reset();

					SyncStepAttemptResult attempt_result;
					try
					{
						attempt_result = await _runAsync(cancellation, diag_step_attempt);
					}
					catch(Exception e)
					{
						diag_step_attempt.Error(string.Format("Error during sync step {0}: {1} {2}", GetType().Name, e, Environment.StackTrace));
						// An attempt that throws is treated as retryable, never as fatal, and the
						// exception text is kept on the result.
						attempt_result = new SyncStepAttemptResult(SyncStepAttemptResultStatus.ErrorButRetryPossible)
						{
							Exception = e.ToString(),
						};
					}
					finally
					{
						_logger.Finish();
					}

					diag_step_attempt.ResultStatus = attempt_result.ResultStatus;
					diag_step_attempt.DetailedStatus = attempt_result.DetailedStatus;
					diag_step_attempt.NetworkStatus = attempt_result.NetworkStatus;
					diag_step_attempt.Exception = attempt_result.Exception;

					result = new SyncStepResult(attempt_result);

					if(attempt_result.ResultStatus == SyncStepAttemptResultStatus.FatalError)
					{
						diag_step_attempt.Error("Sync step failed with fatal error.");
					}
					else if(attempt_result.ResultStatus == SyncStepAttemptResultStatus.ErrorButRetryPossible)
					{
						diag_step_attempt.Error("Sync step failed with an error.");
					}

					// Any other status, such as Success, Skipped or FatalError, ends the loop;
					// only a retryable error goes round again.
					if(attempt_result.ResultStatus != SyncStepAttemptResultStatus.ErrorButRetryPossible)
					{
						break;
					}

					// The pause grows linearly: 2 s after the first failed attempt, 4 s after the
					// second and 6 s after the third.
					await Task.Delay(TimeSpan.FromMilliseconds((i + 1) * 2000));
				}
			}

			// At this point result holds the outcome of the last attempt that ran.
			result.Server = _server;
			return result;
		}

		protected async Task<Connectivity> _getConnectivityAsync(BaseSyncDiagnostics diag)
		{
			return await _wrapper.Get<PingService>().CheckConnectivityAsync(diag);
		}

		protected async Task<SyncStepAttemptResult?> _failOnConnectivityErrorAsync(BaseSyncDiagnostics diag)
		{
			// If the operating system reports being offline, the method returns before any
			// connectivity check is made.
			if(_wrapper.Get<PingService>().IsOnlineProbably(diag) == false)
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.ErrorButRetryPossible)
				{
					DetailedStatus = SyncDetailedStatus.ConnectivityLost,
					NetworkStatus = NetworkStatus.Offline,
					Message = "the operating system says's we're offline",
				};
			}

			var connectivity = await _wrapper.Get<PingService>().CheckConnectivityAsync(diag);

			// Not-secure and not-authenticated still count as reachable here, and null means the
			// caller should carry on and apply its own stricter checks.
			if(connectivity.Ok || connectivity.NotSecure || connectivity.NotAuthenticated)
			{
				return null;
			}

			if(connectivity.CaptivePortal)
			{
				diag?.Error("Captive Portal detected.");
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.ErrorButRetryPossible)
				{
					DetailedStatus = SyncDetailedStatus.ConnectivityCaptivePortal,
					NetworkStatus = connectivity.NetworkStatus,
					Message = connectivity.Message,
				};
			}

			// Any other failure maps the network status to a detailed status, which goes into both
			// the log and the result.
			diag?.Error(string.Format("Network Issue: {0}", SyncDetailedStatusExtensions.FromNetworkStatus(connectivity.NetworkStatus)));
			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.ErrorButRetryPossible)
			{
				DetailedStatus = SyncDetailedStatusExtensions.FromNetworkStatus(connectivity.NetworkStatus),
				NetworkStatus = connectivity.NetworkStatus,
				Message = connectivity.Message,
			};
		}
	}
}
