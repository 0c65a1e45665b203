/*
 * Typed diagnostic records for the stages of a sync run: authentication, endpoint and
 * configuration fetches, processes, steps, attempts, and per-file and per-table work. Every value
 * lives in the inherited Properties dictionary under a string key, so each property is only a
 * typed view over one entry. Enum statuses are stored as long and read back by casting, and a
 * missing key reads as enum value 0. Before serialization, status-bearing classes first let the
 * base prepare and then add a readable "...WrittenOut" copy of each enum. Some subclasses only
 * preset a Title in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Network.Http;

namespace ALVITIA.Framework
{
    public class SyncEndpointsReceivedDiagnostics : BaseSyncDiagnostics
    {
        public SyncEndpointsReceivedDiagnostics()
        {
        }
    }

    public class SyncEndpointReceivedDiagnostics : BaseSyncDiagnostics
    {
        public SyncEndpointReceivedDiagnostics()
        {
        }

        /// <summary>
        /// The base runs first, then the enum name is added beside the numeric entry; the stored
        /// number stays the source of truth.
        /// </summary>
        protected override void _prepareForSerialization()
        {
            base._prepareForSerialization();

            Properties[ "ResultStatusWrittenOut" ] = ResultStatus.ToString();
        }

        public SyncConfigurationGetResultStatus ResultStatus
        {
            // With no "ResultStatus" entry this reads as 0, so a record never given a status
            // reports the enum member whose value is 0.
            get => ( SyncConfigurationGetResultStatus ) ( long ) Properties.GetValueOrDefault( "ResultStatus", 0 );
            // The value is narrowed to int before widening to long, so the stored number matches
            // the enum's integer value and the getter's long cast recovers it.
            set => Properties[ "ResultStatus" ] = ( long ) ( int ) value;
        }
    }

    public class SyncIconDiagnostics : BaseSyncDiagnostics
    {
        public SyncIconDiagnostics()
        {
        }

        protected override void _prepareForSerialization()
        {
            base._prepareForSerialization();

            Properties[ "ResultStatusWrittenOut" ] = ResultStatus.ToString();
        }

        /// <summary>
        /// Computes the same text that _prepareForSerialization writes under
        /// "ResultStatusWrittenOut", without touching the dictionary.
        /// </summary>
        public string ResultStatusWrittenOut => ResultStatus.ToString();

        public string Message
        {
            // A missing key and a stored null both come back as an empty string, so callers never
            // see null.
            get => Properties.GetValueOrDefault( "Message", string.Empty ).Value ?? string.Empty;
            set => Properties[ "Message" ] = value;
        }

        public IconState ResultStatus
        {
            get => ( IconState ) ( long ) Properties.GetValueOrDefault( "ResultStatus", 0 );
            // IconState is widened straight to long here, without the int step the other status
            // setters use.
            set => Properties[ "ResultStatus" ] = ( long ) value;
        }
    }

    public sealed class AuthRequestDiagnostics : BaseSyncDiagnostics
    {
        public AuthRequestDiagnostics()
        {
        }

        public string ServerName
        {
            get => Properties.GetValueOrDefault( "ServerName", string.Empty ).Value ?? string.Empty;
            set => Properties[ "ServerName" ] = value;
        }

        public string user_guid
        {
            get => Properties.GetValueOrDefault( "user_guid", string.Empty ).Value ?? string.Empty;
            set => Properties[ "user_guid" ] = value;
        }

        public bool user_exists
        {
            get => ( bool ) Properties.GetValueOrDefault( "user_exists", 0 );
            set => Properties[ "user_exists" ] = value;
        }

        public bool is_password_correct
        {
            get => ( bool ) Properties.GetValueOrDefault( "is_password_correct", 0 );
            set => Properties[ "is_password_correct" ] = value;
        }

        public string tenant_ids
        {
            get => Properties.GetValueOrDefault( "tenant_ids", string.Empty ).Value ?? string.Empty;
            set => Properties[ "tenant_ids" ] = value;
        }

        public string tenant_ids2user_roles
        {
            get => Properties.GetValueOrDefault( "tenant_ids2user_roles", string.Empty ).Value ?? string.Empty;
            set => Properties[ "tenant_ids2user_roles" ] = value;
        }

        /// <summary>
        /// Copies the server's auth answer into this record. A null response returns before any
        /// property is written, so earlier values stay as they were. Both tenant collections are
        /// stored as JSON text through ToJson(false, true). When tenant_ids2user_roles is null, the
        /// ?. stores null, and the getter then reads it back as an empty string.
        /// </summary>
        public void Set( IReadOnlyOnlineAuthResponseOfServer value )
        {
            if ( value is null ) return;

            user_guid = value.user_guid;
            user_exists = value.user_exists;
            is_password_correct = value.is_password_correct;
            tenant_ids = value.tenant_ids.ToJson( false, true );
            tenant_ids2user_roles = value.tenant_ids2user_roles?.ToJson( false, true );
        }
    }

    public sealed class SyncProcessGroupWaitStartDiagnostics : BaseSyncDiagnostics
    {
        public SyncProcessGroupWaitStartDiagnostics()
        {
            // A preset title, so every instance shows the same heading unless a caller replaces
            // it.
            Title = "Wait until the sync can start...";
        }
    }

    public sealed class SyncProcessDiagnostics : BaseSyncDiagnostics
    {
        public SyncProcessDiagnostics()
        {
        }

        protected override void _prepareForSerialization()
        {
            base._prepareForSerialization();

            Properties[ "ResultStatusWrittenOut" ] = ResultStatus.ToString();
        }

        public SyncProcessResultStatus ResultStatus
        {
            get => ( SyncProcessResultStatus ) ( long ) Properties.GetValueOrDefault( "ResultStatus", 0 );
            set => Properties[ "ResultStatus" ] = ( long ) ( int ) value;
        }
    }

    public sealed class SyncStepDiagnostics : BaseSyncDiagnostics
    {
        public SyncStepDiagnostics()
        {
        }

        protected override void _prepareForSerialization()
        {
            base._prepareForSerialization();

            Properties[ "ResultStatusWrittenOut" ] = ResultStatus.ToString();
        }

        public SyncStepResultStatus ResultStatus
        {
            get => ( SyncStepResultStatus ) ( long ) Properties.GetValueOrDefault( "ResultStatus", 0 );
            set => Properties[ "ResultStatus" ] = ( long ) ( int ) value;
        }
    }

    public sealed class SyncStepAttemptDiagnostics : BaseSyncDiagnostics
    {
        public SyncStepAttemptDiagnostics()
        {
        }

        /// <summary>
        /// Three readable copies are written, one for each enum below, so a serialized attempt
        /// shows result, detail and network state by name as well as by number.
        /// </summary>
        protected override void _prepareForSerialization()
        {
            base._prepareForSerialization();

            Properties[ "ResultStatusWrittenOut" ] = ResultStatus.ToString();
            Properties[ "DetailedStatusWrittenOut" ] = DetailedStatus.ToString();
            Properties[ "NetworkStatusWrittenOut" ] = NetworkStatus.ToString();
        }

        public SyncStepAttemptResultStatus ResultStatus
        {
            get => ( SyncStepAttemptResultStatus ) ( long ) Properties.GetValueOrDefault( "ResultStatus", 0 );
            set => Properties[ "ResultStatus" ] = ( long ) ( int ) value;
        }

        public SyncDetailedStatus DetailedStatus
        {
            get => ( SyncDetailedStatus ) ( long ) Properties.GetValueOrDefault( "DetailedStatus", 0 );
            // A missing key reads as 0, like the other statuses. The enum goes through int before
            // being stored as long.
            set => Properties[ "DetailedStatus" ] = ( long ) ( int ) value;
        }

        public NetworkStatus NetworkStatus
        {
            get => ( NetworkStatus ) ( long ) Properties.GetValueOrDefault( "NetworkStatus", 0 );
            // As with IconState, the network status is cast straight to long.
            set => Properties[ "NetworkStatus" ] = ( long ) value;
        }

        public string Message
        {
            get => Properties.GetValueOrDefault( "Message", string.Empty ).Value ?? string.Empty;
            set => Properties[ "Message" ] = value;
        }

        /// <summary>
        /// Holds exception details as plain text rather than an exception object, so the record
        /// keeps the same string-only shape as Message.
        /// </summary>
        public string Exception
        {
            get => Properties.GetValueOrDefault( "Exception", string.Empty ).Value ?? string.Empty;
            set => Properties[ "Exception" ] = value;
        }
    }

    public sealed class SyncTaskDiagnostics : BaseSyncDiagnostics
    {
        public SyncTaskDiagnostics()
        {
        }
    }

    /// <summary>
    /// Abstract base for the file, chunk, row and log records below; it adds only a Path entry, and
    /// the subclasses add nothing but their own type.
    /// </summary>
    public abstract class SyncBaseFileDiagnostics : BaseSyncDiagnostics
    {
        public SyncBaseFileDiagnostics()
        {
        }

        public string Path
        {
            get => Properties.GetValueOrDefault( "Path", string.Empty ).Value ?? string.Empty;
            set => Properties[ "Path" ] = value;
        }
    }

    public sealed class SyncProcessFileDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncProcessFileDiagnostics()
        {
        }
    }

    public sealed class SyncDownloadFileDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncDownloadFileDiagnostics()
        {
        }
    }

    public sealed class SyncUploadFileDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncUploadFileDiagnostics()
        {
        }
    }

    public sealed class SyncUploadFileChunkDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncUploadFileChunkDiagnostics()
        {
        }
    }

    public sealed class SyncUploadRowDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncUploadRowDiagnostics()
        {
        }
    }

    public sealed class SyncUploadLogDiagnostics : SyncBaseFileDiagnostics
    {
        public SyncUploadLogDiagnostics()
        {
        }
    }

    /// <summary>
    /// Abstract base for per-table download records; each concrete subclass only fixes the Title
    /// for its phase.
    /// </summary>
    public abstract class SyncDownloadTableDiagnostics : BaseSyncDiagnostics
    {
        public SyncDownloadTableDiagnostics()
        {
        }

        /// <summary>
        /// Stored under "TableName". An unset or null name reads as an empty string.
        /// </summary>
        public string TableName
        {
            get => Properties.GetValueOrDefault( "TableName", string.Empty ).Value ?? string.Empty;
            set => Properties[ "TableName" ] = value;
        }
    }

    public sealed class SyncDownloadTableInsertDiagnostics : SyncDownloadTableDiagnostics
    {
        public SyncDownloadTableInsertDiagnostics()
        {
            Title = "Insert rows";
        }
    }

    public sealed class SyncDownloadTableDeleteDiagnostics : SyncDownloadTableDiagnostics
    {
        public SyncDownloadTableDeleteDiagnostics()
        {
            Title = "Delete rows";
        }
    }

    public sealed class SyncDownloadTableStateDiagnostics : SyncDownloadTableDiagnostics
    {
        public SyncDownloadTableStateDiagnostics()
        {
            Title = "Update state";
        }
    }

    public sealed class SyncDownloadTableCleanupDiagnostics : SyncDownloadTableDiagnostics
    {
        public SyncDownloadTableCleanupDiagnostics()
        {
            Title = "Cleanup";
        }
    }
}
