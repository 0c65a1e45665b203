/*
 * Defines the result values passed up through the sync layers and how each is turned into the
 * next. A service call yields a SyncServiceResult. A SyncStepAttemptResult wraps it by mapping the
 * detailed status to an attempt status, and a SyncStepResult folds that into a step status while
 * keeping the detailed status, network status, message and exception text. FromNetworkStatus
 * reduces network flags to one detailed status, and SyncProcessResult treats any non-empty failure
 * message as failure.
 */
namespace ALVITIA.Framework {
	using Network=ALVITIA.Network.Http;
	using Standard=ALVITIA.Standard;

	public static class SyncDetailedStatusExtensions {
		/// <summary>
		/// Flags are tested in a fixed order and the first match returns, so earlier checks win
		/// when several flags are set: Timeout together with ConnectionLost gives
		/// ConnectivityTimeout. No matching flag gives UnknownError.
		/// </summary>
		public static SyncDetailedStatus FromNetworkStatus(this Network.NetworkStatus networkstatus) {
			var status = networkstatus;
			if (status.HasFlag(Network.NetworkStatus.CustomTLSRenegotiationBugInTargetSoftware))
				return SyncDetailedStatus.ConnectivityBad;
			if (status.HasFlag(Network.NetworkStatus.CustomNoProgressBugInTargetSoftware))
				return SyncDetailedStatus.BugServerSoftware;
			if (status.HasFlag(Network.NetworkStatus.CustomConnectivityNoRoute))
				return SyncDetailedStatus.ConnectivityNoRoute;
			if (status.HasFlag(Network.NetworkStatus.Timeout))
				return SyncDetailedStatus.ConnectivityTimeout;
			if (status.HasFlag(Network.NetworkStatus.ResolveDNSFailure))
				return SyncDetailedStatus.ConnectivityDnsFailure;
			if (status.HasFlag(Network.NetworkStatus.ConnectionRefused))
				return SyncDetailedStatus.ConnectivityRefused;
			if (status.HasFlag(Network.NetworkStatus.ConnectionLost))
				return SyncDetailedStatus.ConnectivityLost;
			if (status.HasFlag(Network.NetworkStatus.WebErrorOccured))
				return SyncDetailedStatus.ConnectivityUnknownError;
			return SyncDetailedStatus.UnknownError;
		}
	}

	public struct SyncServiceResult {
		public SyncDetailedStatus       DetailedStatus;
		public Network.NetworkStatus    NetworkStatus;
		public string Message;
		public string Exception;

		/// <summary>
		/// A success passed with the default Success network status is stored with
		/// CustomSynchronizationServiceResultConnectivityOK in its place. Any other pair is kept as
		/// given, including a failing detailed status with network Success.
		/// </summary>
		public SyncServiceResult(SyncDetailedStatus detailed_status,
			                         Network.NetworkStatus network_status = Network.NetworkStatus.Success,
			                         string message = null,
			                         string exception = null) {
			if (detailed_status == SyncDetailedStatus.Success && network_status == Network.NetworkStatus.Success)
				network_status = Network.NetworkStatus.CustomSynchronizationServiceResultConnectivityOK;
			DetailedStatus = detailed_status;
			NetworkStatus = network_status;
			Message = message;
			Exception = exception;
		}
	}

	public struct SyncStepAttemptResult {
		public SyncStepAttemptResultStatus ResultStatus;
		public SyncDetailedStatus          DetailedStatus;
		public Network.NetworkStatus       NetworkStatus;
		public string Message;
		public string Exception;

		/// <summary>
		/// A status-only result: detailed status None, network Success, and no message or
		/// exception.
		/// </summary>
		public SyncStepAttemptResult(SyncStepAttemptResultStatus status) {
			ResultStatus = status;
			DetailedStatus = SyncDetailedStatus.None;
			NetworkStatus = Network.NetworkStatus.Success;
			Message = null;
			Exception = null;
		}

		public SyncStepAttemptResult(SyncServiceResult service_result) {
			// A busy or failing database is fatal, while every other non-success detailed status,
			// connectivity ones included, is marked retryable; ConnectivityTimeout, for example,
			// gives ErrorButRetryPossible.
			ResultStatus = service_result.DetailedStatus switch {
				SyncDetailedStatus.Success      => SyncStepAttemptResultStatus.Success,
				SyncDetailedStatus.Skipped      => SyncStepAttemptResultStatus.Skipped,
				SyncDetailedStatus.DatabaseBusy => SyncStepAttemptResultStatus.FatalError,
				SyncDetailedStatus.DatabaseError => SyncStepAttemptResultStatus.FatalError,
				_ => SyncStepAttemptResultStatus.ErrorButRetryPossible,
			};
			DetailedStatus = service_result.DetailedStatus;
			NetworkStatus = service_result.NetworkStatus;
			Message = service_result.Message;
			Exception = service_result.Exception;
		}
	}

	public struct SyncStepResult {
		public SyncStepResultStatus ResultStatus;

		public Standard.Server      Server;

		public SyncDetailedStatus   DetailedStatus;
		public Network.NetworkStatus    NetworkStatus;
		public string Message;
		public string Exception;

		public SyncStepResult(SyncStepAttemptResult result_of_attempt) {
			// Retryable and fatal attempts both become Failure, so that distinction ends here, and
			// an unknown attempt status gives None. Server stays default in this constructor.
			ResultStatus = result_of_attempt.ResultStatus switch {
				SyncStepAttemptResultStatus.Success => SyncStepResultStatus.Success,
				SyncStepAttemptResultStatus.Skipped => SyncStepResultStatus.Skipped,
				SyncStepAttemptResultStatus.ErrorButRetryPossible => SyncStepResultStatus.Failure,
				SyncStepAttemptResultStatus.FatalError => SyncStepResultStatus.Failure,
				_ => SyncStepResultStatus.None
			};
			Server = default;
			DetailedStatus = result_of_attempt.DetailedStatus;
			NetworkStatus = result_of_attempt.NetworkStatus;
			Message = result_of_attempt.Message;
			Exception = result_of_attempt.Exception;
		}
	}

	public struct SyncProcessResult {
		public SyncProcessResultStatus ResultStatus;
		public string FailureMessage;

		/// <summary>
		/// Decided by the message alone, without looking at ResultStatus; a null or empty message
		/// means no failure.
		/// </summary>
		public bool IsFailure => !string.IsNullOrEmpty(FailureMessage);
	}
}
