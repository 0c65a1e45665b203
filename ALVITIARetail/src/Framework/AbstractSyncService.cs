/*
 * Runs a subclass's synchronization and turns each failure into a SyncServiceResult instead of
 * letting it propagate. Subclasses implement InternalSynchronizeAsync, and callers go through
 * ExecuteAsync, which logs every caught exception to the diagnostics before mapping it to a
 * detailed status and a network status.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Tests;
using ALVITIA.Network.Http;

namespace ALVITIA.Framework
{
	public abstract class AbstractSyncService
	{
		protected readonly IWindowContext _window_context;
		protected readonly Server _server;
		protected readonly SyncProcessCancellation _cancellation;

		/// <summary>
		/// Read through the window context on each access rather than stored, so it follows
		/// whatever wrapper the context holds.
		/// </summary>
		protected Wrapper _wrapper
		{
			get
			{
				return _window_context.Wrapper;
			}
		}

		protected AbstractSyncService(IWindowContext window_context, Server server, SyncProcessCancellation cancellation)
		{
			_window_context = window_context;
			_server = server;
			_cancellation = cancellation;
		}

		/// <summary>
		/// Subclasses do the actual work here; any exception they throw is classified by
		/// ExecuteAsync.
		/// </summary>
		protected abstract Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag);

		/// <summary>
		/// Will run synchronization and capture any exception by returning a 'SynchronizationResult'.
		/// </summary>
		public async Task<SyncServiceResult> ExecuteAsync(BaseSyncDiagnostics diag)
		{
			try
			{
				return await InternalSynchronizeAsync(diag);
			}
			catch (System.Net.WebException webex)
			{
				diag.Error($"Exception in sync service: {webex}");
				// The network status is derived from the web exception first, and the detailed
				// sync status is then derived from that network status.
				NetworkStatus net_status = webex.FromException();
				return new SyncServiceResult(net_status.FromNetworkStatus(), net_status, webex.Message, webex?.ToString());
			}
			catch (TaskCanceledException tce)
			{
				diag.Error($"Exception in sync service: {tce}");
				return new SyncServiceResult(SyncDetailedStatus.ConnectivityTimeout, NetworkStatus.Timeout, tce.Message, tce?.ToString());
			}
			catch (TimeoutException te)
			{
				diag.Error($"Exception in sync service: {te}");
				return new SyncServiceResult(SyncDetailedStatus.ConnectivityTimeout, NetworkStatus.Timeout, te.Message, te?.ToString());
			}
			catch (global::SQLite.Net.DatabaseBusyException dbbex)
			{
				diag.Error($"Exception in sync service: {dbbex}");
				return new SyncServiceResult(SyncDetailedStatus.DatabaseBusy, NetworkStatus.Ok, dbbex.Message, dbbex?.ToString());
			}
			catch (global::SQLite.Net.DatabaseBaseException dbex)
			{
				diag.Error($"Exception in sync service: {dbex}");
				return new SyncServiceResult(SyncDetailedStatus.DatabaseError, NetworkStatus.Ok, dbex.Message, dbex?.ToString());
			}
			catch (StandardHttpException stdex)
			{
				diag.Error($"Exception in sync service: {stdex}");
				return new SyncServiceResult(stdex.NetworkStatus.FromNetworkStatus(), stdex.NetworkStatus, stdex.ToString(), stdex?.ToString());
			}
			catch (Exception e)
			{
				diag.Error($"Exception in sync service: {e}");
				// Any other exception whose full text contains "Busy" is reported as DatabaseBusy;
				// everything else becomes UnknownError with NoConnection and no message or
				// details.
				if (e.ToString().Contains("Busy")) return new SyncServiceResult(SyncDetailedStatus.DatabaseBusy, NetworkStatus.Ok, e.Message, e?.ToString());
				return new SyncServiceResult(SyncDetailedStatus.UnknownError, NetworkStatus.NoConnection, null, null);
			}
		}
	}
}
