/*
 * Defines a per-table disk usage record and an IFilesByGuidService that does no work. Its download
 * step reports Skipped and its disk usage is an empty array.
 */
namespace ALVITIA.Framework
{
	using System;
	using System.Collections.Immutable;
	using System.IO.Compression;
	using System.Threading.Tasks;
	using Standard;



	/// <summary>
	/// Plain holder with public mutable fields; the null service below never creates one.
	/// </summary>
	public sealed class DiskUsageOfTable
	{
		public Server Server;
		public Type FileTableType;
		public Type ReferenceTableType;
		public string ReferenceColumnName;
		public ImmutableArray<string> FileGuids;
		public long Bytes;
		public double Progress;
	}



	public sealed class NullFilesByGuidService : BaseService, IFilesByGuidService
	{

		Task<SyncStepAttemptResult> IFilesByGuidService.DownloadFilesAsync(Server server,
			SyncLoggerCollection logger, SyncProcessCancellation cancellation,
			BaseSyncDiagnostics diag)
		{
			return Task.FromResult(new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped));
		}

		ImmutableArray<DiskUsageOfTable> IFilesByGuidService.GetDiskUsage()
		{
			return ImmutableArray<DiskUsageOfTable>.Empty;
		}

	}

}
