/*
 * Groups service contracts. Two provide division and division-cluster field names, one downloads
 * files per server and reports disk usage, one clears native caches, one supplies option rows
 * without generics, and one receives authentication results.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ALVITIA.Crypto;
using ALVITIA.DatabaseSchema;
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	public interface IDivisionFilteredService<T> {
		string _getFieldNameDivisionId();
	}
	public interface IDivisionClusterFilteredService<T> {
		string _getFieldNameDivisionClusterId();
	}
	public interface IFilesByGuidService: IService {
		/// <summary>
		/// The download takes a logger, a cancellation object and diagnostics, and returns its
		/// outcome as a SyncStepAttemptResult task.
		/// </summary>
		Task<SyncStepAttemptResult> DownloadFilesAsync(Server server, SyncLoggerCollection logger, SyncProcessCancellation cancellation, BaseSyncDiagnostics diag);
		ImmutableArray<DiskUsageOfTable> GetDiskUsage();
	}
	public interface INativeCacheService: IService {
		void ClearCaches();
	}
	public interface INonGenericOptionCollectionSource {
		/// <summary>
		/// Both overloads are scoped to a server. One selects rows by shop id, the other by an
		/// explicit id list. DecorateNonGenericOption fills an Option from a single Model row.
		/// </summary>
		IReadOnlyList<Model> GetNonGenericRows(ServerIdentifier server, RowIdentifier shop_id);
		IReadOnlyList<Model> GetNonGenericRows(ServerIdentifier server, ImmutableArray<RowIdentifier> ids);
		void DecorateNonGenericOption(Option option, Model row);
	}
	public interface IAuthenticationResultHandler {
		void SendUserAuthenticated(Wrapper wrapper, AuthenticationResponse result);
	}
}
