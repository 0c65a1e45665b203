using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    [Collection(nameof(DatabaseTests))]
    public class DatabaseConnectionTests
    {
        [Fact]
        public async Task TransactionIsRolledBackWhenItsActionThrowsAndCommittedOtherwise()
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<DatabaseService>();
            var paths = wrapper.Get<IStoragePathService>();
            paths.SetInternalBaseDirectory(Path.Combine(Path.GetTempPath(), "alvitia-db-" + Guid.NewGuid().ToString("N")));
            paths.SetHasCustomDirectories(true);
            var connection = wrapper.Get<DatabaseService>().GetPersistentConnection();
            try
            {
                connection.Execute("CREATE TABLE IF NOT EXISTS numbers (value INTEGER)");

                await Assert.ThrowsAsync<InvalidOperationException>(() => connection.RunInTransactionAsync(async () =>
                {
                    await connection.ExecuteAsync("INSERT INTO numbers VALUES (?)", 1);
                    throw new InvalidOperationException("stop");
                }));
                await connection.RunInTransactionAsync(() => connection.ExecuteAsync("INSERT INTO numbers VALUES (?)", 2));

                Assert.Equal(2L, connection.ExecuteScalar<long>("SELECT SUM(value) FROM numbers"));
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
