using System.Threading.Tasks;
using ALVITIA.Framework;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The start's checks of the app's database: open it (which brings its schema up to date),
    /// and whether it holds synced data or has to be downloaded first.
    /// </summary>
    public static class DatabaseSetup
    {
        public static Task SetupDatabaseAccessAsync(this Wrapper wrapper)
        {
            return Task.Run(() => Database.Of(wrapper).GetPersistentConnection().CanOpen());
        }

        public static bool IsDatabaseConnected(Wrapper wrapper)
        {
            return Database.Of(wrapper).GetPersistentConnection().IsConnected();
        }

        /// <summary>
        /// True when the database opens and some table holds synced rows.
        /// </summary>
        public static bool HasValidDatabase(Wrapper wrapper)
        {
            var connection = Database.Of(wrapper).GetPersistentConnection();
            if (!connection.CanOpen())
            {
                return false;
            }
            return connection.ExecuteScalar<long>("SELECT COUNT(*) FROM \"" + TableCacheService.TABLENAME_METADATA + "\" WHERE \"count\" > 0") > 0;
        }
    }
}
