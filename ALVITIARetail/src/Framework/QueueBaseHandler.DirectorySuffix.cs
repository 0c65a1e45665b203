namespace ALVITIA.Framework
{
    public abstract partial class QueueBaseHandler
    {
        /// <summary>
        /// The server id between queue type and ending keeps each server's queue apart, e.g.
        /// "rows-1-queued" for server 1 (HotfixMigrateOldDirectories moves the older "rows-queued").
        /// </summary>
        protected string DirectorySuffix => "-" + (int)_server_id;
    }
}
